/*
 * Shows and hides an achievement notice. The text comes from Globals.GetTexts by id and is cut and
 * wrapped to fit, the icon sprite is chosen from the id, and fade scripts on the background, icon
 * and text are enabled to animate in or out.
 */
using UnityEngine;

public class NotificacionLogroScript : MonoBehaviour
{
    public GameObject fondo;
    public tk2dSprite icono;
    public TextMesh texto;

    void Awake()
    {
        // The text uses the background's sorting layer, one order above it, so it is drawn on top.
        texto.GetComponent<MeshRenderer>().sortingLayerID = fondo.GetComponent<SpriteRenderer>().sortingLayerID;
        texto.GetComponent<MeshRenderer>().sortingOrder = (fondo.GetComponent<SpriteRenderer>().sortingOrder + 1);
    }

    public void Show(string id)
    {
        // TEXTO
        string text = Globals.GetTexts(id)[0, 0];
        // Text longer than 116 characters is cut to 113 and gets "...", which keeps it at 116
        // before wrapping at 29 per line.
        if (text.Length > 116)
        {
            text = text.Substring(0, 113) + "...";
        }
        text = Globals.WrapText(text, 29);
        texto.text = text;
        // ICONO
        if (id.Equals("LOGRO_OLV_MARANA"))
        {
            // This one id shares the LOGRO_OLVIDADOS sprite; every other id uses the sprite with
            // its own name.
            icono.SetSprite("LOGRO_OLVIDADOS");
        }
        else
        {
            icono.SetSprite(id);
        }
        SoundManager.PlayOneShot("event:/FX/Interfaz/NotificacionLogro");
        // ANIMACION
        fondo.GetComponent<FadeInScript>().enabled = true;
        icono.GetComponent<FadeInScript>().enabled = true;
        texto.GetComponent<FadeInTextScript>().enabled = true;
    }

    public void Hide()
    {
        // ANIMACION
        fondo.GetComponent<FadeOutScript>().enabled = true;
        icono.GetComponent<FadeOutScript>().enabled = true;
        texto.GetComponent<FadeOutTextScript>().enabled = true;
    }
}
