/*
 * Removal counterpart of the essence slot. It acts only when the status character at index is '1'.
 * Hover shows the minus pointer, the essence description and its sound. A click gives one essence
 * back through AddEssence, writes '0' at index and refreshes the panel.
 */
using System.Collections;
using UnityEngine;

public class MonolitoIngrediente : MonoBehaviour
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
        // Unlike placement, there is no essence-count check: any filled slot can be emptied.
        if (!mouseIn && InterfazMonolitoScript.opened && InterfazMonolitoScript.status.ToCharArray()[index].Equals('1'))
        {
            // Limits the hover setup to once per entry, because OnMouseOver fires every frame.
            mouseIn = true;
            Globals.punteroScript.SetPunteroTransparente("Puntero-menos");
            // DESCRIPCION
            color = GetComponent<SpriteRenderer>().color;
            color.a = .25f;
            GetComponent<SpriteRenderer>().color = color;
            animator.Play();
            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.GetTexts("I_ESENCIA_" + InterfazMonolitoScript.monolitoScript.GetEsencias()[index].ToUpper())[0, 0];
            Globals.interfazDescripciones.SetActive(true);
            // SONIDO ESENCIA
            if (!playing)
            {
                // Set before StopPlaying starts, so the sound plays at most once every 3 s.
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

    // QUITAR ESENCIA DE COLOCAR
    void OnMouseUpAsButton()
    {
        if (InterfazMonolitoScript.opened && (InterfazMonolitoScript.status.ToCharArray()[index]=='1'))
        {
            // CLICK SONIDO
            SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
            // PUNTERO
            Globals.punteroScript.SetPuntero("Puntero");
            // DEVOLVER ESENCIA
            Settings.AddEssence(InterfazMonolitoScript.monolitoScript.GetEsencias()[index], 1);
            // ANIMACIÓN
            animator.Stop();
            animator.SetFrame(0);
            // RECALCULAR ESTADO
            char[] aux = InterfazMonolitoScript.status.ToCharArray();
            // For example, status "011000000" with index 1 becomes "001000000".
            aux[index] = '0';
            InterfazMonolitoScript.monolitoScript.SetStatus(new string(aux));
            // REFRESCAR
            InterfazMonolitoScript.instance.Refresh(false);
            // Cleared so the next OnMouseOver re-checks against the updated status.
            mouseIn = false;
        }
    }

    IEnumerator StopPlaying()
    {
        yield return new WaitForSeconds(3f);
        // Allows the essence sound to play again after 3 s.
        playing = false;
    }
}
