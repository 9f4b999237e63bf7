/*
 * One essence slot of the monolith panel. index selects both a character of
 * InterfazMonolitoScript.status and an essence name from GetEsencias. Hover and click act only
 * when that character is '0' and Settings.essences holds at least one of that essence. A click
 * spends one essence, writes '1' at index through SetStatus, and refreshes the panel.
 */
using System.Collections;
using UnityEngine;

public class MonolitoEsencia : MonoBehaviour
{
    // Objeto animado
    public tk2dSpriteAnimator animator;
    // Indice
    public int index;
    // Raton encima del boton
    bool mouseIn;
    // Estado
    bool playing;
    // Transparencia
    Color color;

    void Start()
    {
        mouseIn = false;
        playing = false;
    }

    void OnMouseOver()
    {
        // ContainsKey is checked before the indexer, so an essence missing from Settings.essences
        // fails the test instead of throwing.
        if (!mouseIn && InterfazMonolitoScript.opened && InterfazMonolitoScript.status.ToCharArray()[index].Equals('0') && Settings.essences.ContainsKey(InterfazMonolitoScript.monolitoScript.GetEsencias()[index]) && Settings.essences[InterfazMonolitoScript.monolitoScript.GetEsencias()[index]] > 0)
        {
            mouseIn = true;
            Globals.punteroScript.SetPunteroTransparente("Puntero-mas");
            // DESCRIPCION
            color = GetComponent<SpriteRenderer>().color;
            // The hover alpha of 0.25 is set here; OnMouseExit restores 0.125.
            color.a = .25f;
            GetComponent<SpriteRenderer>().color = color;
            animator.Play();
            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.GetTexts("I_ESENCIA_" + InterfazMonolitoScript.monolitoScript.GetEsencias()[index].ToUpper())[0, 0];
            Globals.interfazDescripciones.SetActive(true);
            // SONIDO ESENCIA
            if (!playing)
            {
                // Set before starting StopPlaying, so repeated hovers within 3 s stay silent.
                playing = true;
                SoundManager.PlayOneShot("event:/FX/Esencias/" + InterfazMonolitoScript.monolitoScript.GetEsencias()[index]);
                StartCoroutine(StopPlaying());
            }
        }
    }

    void OnMouseExit()
    {
        mouseIn = false;
        if (InterfazMonolitoScript.opened)
        {
            Globals.punteroScript.SetPuntero("Puntero");
            // DESCRIPCION
            color = GetComponent<SpriteRenderer>().color;
            color.a = .125f;
            GetComponent<SpriteRenderer>().color = color;
            animator.Stop();
            animator.SetFrame(0);
            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
            Globals.interfazDescripciones.SetActive(false);
        }
    }

    // USAR ESENCIA EN COLOCAR
    void OnMouseUpAsButton()
    {
        if (InterfazMonolitoScript.opened && (InterfazMonolitoScript.status.ToCharArray()[index] == '0') && Settings.essences.ContainsKey(InterfazMonolitoScript.monolitoScript.GetEsencias()[index]) && (Settings.essences[InterfazMonolitoScript.monolitoScript.GetEsencias()[index]] > 0))
        {
            // CLICK SONIDO
            SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
            // PUNTERO
            Globals.punteroScript.SetPuntero("Puntero");
            // USAR ESENCIA
            Settings.RemoveEssence(InterfazMonolitoScript.monolitoScript.GetEsencias()[index], 1);
            // ANIMACIÓN
            animator.Stop();
            animator.SetFrame(0);
            // RECALCULAR ESTADO
            char[] aux = InterfazMonolitoScript.status.ToCharArray();
            // For example, status "010000000" with index 2 becomes "011000000".
            aux[index] = '1';
            InterfazMonolitoScript.monolitoScript.SetStatus(new string(aux));
            // REFRESCAR
            InterfazMonolitoScript.instance.Refresh(false);
            // Cleared so that the next OnMouseOver re-checks; the slot now reads '1', so the hover
            // no longer applies here.
            mouseIn = false;
        }
    }

    IEnumerator StopPlaying()
    {
        // The 3 s wait is the minimum gap between two plays of this essence's sound.
        yield return new WaitForSeconds(3f);
        playing = false;
    }
}
