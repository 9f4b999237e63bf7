/*
 * Opens an energy door and shows a bridge while the walker stands inside a collider area, and
 * closes it when the walker leaves. Update checks the walker's position every frame. doing blocks
 * new checks while a 0.6 s transition runs, and opened records the last transition started.
 */
using System.Collections;
using UnityEngine;

/* 
   Objetos: 
   - Puerta 3
   - Puente 3
*/
public class PuertaAutoGnodromoScript : MonoBehaviour
{
    public GameObject puente;
    public BoxCollider2D area;
    private bool doing = false;
    private bool opened = false;

    private void Update()
    {
        if (!doing)
        {
            // If the walker leaves while the door is opening, the close starts on the first frame
            // after doing clears.
            if (!opened && area.OverlapPoint(Globals.caminante.transform.position))
            {
                doing = true;
                opened = true;
                StartCoroutine(Open());
            }
            else if (opened && !area.OverlapPoint(Globals.caminante.transform.position))
            {
                doing = true;
                opened = false;
                StartCoroutine(Close());
            }
        }
    }

    private IEnumerator Open()
    {
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaEnergiaAbrir");
        GetComponent<FadeOutScript>().enabled = true;
        puente.GetComponent<MeshRenderer>().enabled = true;
        puente.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        doing = false;
    }

    private IEnumerator Close()
    {
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaEnergiaCerrar");
        GetComponent<FadeInScript>().enabled = true;
        // The renderer is switched on here too, so the bridge is drawn while its fade-out runs.
        puente.GetComponent<MeshRenderer>().enabled = true;
        puente.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        doing = false;
    }
}
