using UnityEngine;

/// <summary>
/// Shows the window shadow only while the walker stands on blue ground in the path image.
/// </summary>
public class ProfundidadVentanasScript: MonoBehaviour
{
    public MeshRenderer ventanas;                   // Efecto sombra de las ventanas
    public SpriteRenderer caminos;                  // Imagen de la profundidad de caminos

    private Texture2D patTexture;                   // Textura con la imagen de los caminos
    
    // Inicializar el script
    private void Awake() {
        patTexture = caminos.sprite.texture;
    }

    private void Update() {
        // Detectar si el caminante se encuentra en un pixel azul
        int x = (int)((Globals.caminante.transform.position.x - caminos.bounds.min.x) * 100.0f);
        int y = (int)((Globals.caminante.transform.position.y - caminos.bounds.min.y) * 100.0f);
        // Exact colour equality requires the path texture to have uncompressed, exact blue pixels.
        if (patTexture.GetPixel(x, y) == NavegacionScript.colors["blue"]) {
            if (!ventanas.enabled) {
                ventanas.enabled = true;
            }
        } else {
            if (ventanas.enabled) {
                ventanas.enabled = false;
            }
        }
    }
}
