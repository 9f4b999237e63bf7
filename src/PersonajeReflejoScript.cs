/*
 * Shows a reflection of the character only over areas marked blue in the active scenery's path
 * texture. Each frame it copies the character's current sprite frame, then scans the texture
 * pixels under its own mesh bounds and enables the mesh on the first blue one.
 */
using UnityEngine;

public class PersonajeReflejoScript : MonoBehaviour
{
    public tk2dBaseSprite sprite;
    private tk2dBaseSprite reflection;
    private MeshRenderer mesh;

    private void Awake()
    {
        reflection = GetComponent<tk2dBaseSprite>();
        mesh = GetComponent<MeshRenderer>();
    }

    private void Update()
    {
        if (Globals.navegacionEscenarioActivo == null)
        {
            return;
        }
        reflection.spriteId = sprite.spriteId;
        Texture2D texturaCaminos = Globals.navegacionEscenarioActivo.caminos.sprite.texture;
        // World offsets from the texture's lower-left bound are scaled by 100 into pixels; for x
        // 3, bounds min 1 and mesh width 0.5, the scan covers columns 175 to 225.
        int x1 = (int)((this.transform.position.x - Globals.navegacionEscenarioActivo.caminos.bounds.min.x + mesh.bounds.size.x / 2) * 100), y1 = (int)((this.transform.position.y - Globals.navegacionEscenarioActivo.caminos.bounds.min.y + mesh.bounds.size.y / 2) * 100);
        int x2 = (int)((this.transform.position.x - Globals.navegacionEscenarioActivo.caminos.bounds.min.x - mesh.bounds.size.x / 2) * 100), y2 = (int)((this.transform.position.y - Globals.navegacionEscenarioActivo.caminos.bounds.min.y - mesh.bounds.size.y / 2) * 100);
        for (int i = x2; i <= x1; i++)
        {
            for (int j = y2; j <= y1; j++)
            {
                // The first matching pixel enables the mesh and ends the scan; with no match, the
                // mesh is hidden.
                if (texturaCaminos.GetPixel(i, j) == NavegacionScript.colors["blue"])
                {
                    mesh.enabled = true;
                    return;
                }
            }
        }
        mesh.enabled = false;
    }
}
