using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills the sprite's bounds with a grid of rising particle columns, placing columns only where the
/// sprite's texture is pure black.
/// </summary>
public class PalpitoScript : MonoBehaviour
{
    public SpriteRenderer baseParticulas; // Objeto para sacar el area de la zona en la que se generaran las particulas
    public GameObject particula; // Prefab de la particula
    public float distance; // Distancia entre las particulas
    public Color[] colors; // Colores de las particulas
    public float speed; // Velocidad de la particula
    public float height; // Altura de la particula

    private Dictionary<GameObject, Vector3> particulas;
    private Vector3 pos;

    private void Awake()
    {
        // Se obtiene los limites en los que se generaran las particulas
        float x_origen = baseParticulas.bounds.min.x;
        float y_origen = baseParticulas.bounds.min.y;
        float x_final = baseParticulas.bounds.max.x;
        float y_final = baseParticulas.bounds.max.y;

        // Cells are rounded up so the spacing never exceeds distance; a 2.5 wide area with
        // distance 1 gives 3 cells and a step of about 0.83.
        int maximo_x = Mathf.CeilToInt((x_final - x_origen) / distance);
        int maximo_y = Mathf.CeilToInt((y_final - y_origen) / distance);
        float paso_x = (x_final - x_origen) / maximo_x;
        float paso_y = (y_final - y_origen) / maximo_y;

        // Se obtiene la imagen base donde se genera la zona de particulas para verificar si el punto es valido para generar la particula
        Texture2D imagen = baseParticulas.sprite.texture;

        particulas = new Dictionary<GameObject, Vector3>();
        // Se generan las particulas por toda la zona
        for (int x = 0; x <= maximo_x; x++)
        {
            for (int y = 0; y <= maximo_y; y++)
            {
                // The loops run to maximo inclusive, so both edges get a column; the random
                // vertical jitter breaks up the grid rows.
                pos = new Vector3(x_origen + (x * paso_x), y_origen + y * paso_y + Random.Range(-distance / 2, distance / 2));
                // Z follows Y so that lower particles draw in front of higher ones.
                pos.z = pos.y;
                
                // Texture lookup assumes 100 pixels per world unit and a sprite that is neither
                // scaled nor cropped within its texture.
                int x_coordenada_pixel = (int)((pos.x - x_origen) * 100);
                int y_coordenada_pixel = (int)((pos.y - y_origen) * 100);
                
                // Only exactly black pixels count, so anti-aliased edges produce no particles.
                if (imagen.GetPixel(x_coordenada_pixel, y_coordenada_pixel) == Color.black)
                {
                    GameObject nueva;
                    Vector3 offset = Vector3.zero;

                    // Stacks height/distance particles per column; for example height 2 and
                    // distance 0.5 gives 4, each with its own horizontal jitter.
                    for (int i = 0; i < height / distance; i++)
                    {
                        offset.y = distance * i;
                        offset.x = Random.Range(-distance / 2, distance / 2);
                        nueva = Instantiate(particula);
                        nueva.transform.SetParent(transform);
                        nueva.transform.position = pos + offset;
                        nueva.GetComponent<SpriteRenderer>().enabled = true;
                        nueva.GetComponent<SpriteRenderer>().color = colors[Random.Range(0, colors.Length)];
                        nueva.SetActive(true);

                        // The stored home is the column base plus this particle's jitter, so a
                        // reset keeps it in its own lane.
                        particulas.Add(nueva, pos + Vector3.right * offset.x);
                    }
                }
            }
        }
    }

    private void Update()
    {
        foreach (GameObject particula in particulas.Keys)
        {
            // Se actualiza la posicion de la particula y se mueve hacia arriba su posicion
            pos = particula.transform.position;
            pos.y += Time.deltaTime * speed;
            particula.transform.position = pos;

            // Once a particle has risen more than height from its home, it jumps back to it,
            // making a continuous loop.
            if (Vector2.Distance(pos, particulas[particula]) > height)
            {
                particula.transform.position = particulas[particula];
            }
        }
    }
}
