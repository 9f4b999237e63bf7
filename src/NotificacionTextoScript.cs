/*
 * Shows a sized text notice. Show reads the text by id; if it contains '%' marks, the span between
 * the first and last mark is extracted as needle. Update then retypes that span letter by letter
 * in a loop until Hide sets closing.
 */
using UnityEngine;

public class NotificacionTextoScript : MonoBehaviour
{
    readonly string mark = "%";
    public GameObject fondo;
    public TextMesh texto;
    float count;
    string text;
    string needle;
    bool closing;

    void Awake()
    {
        texto.GetComponent<MeshRenderer>().sortingLayerID = fondo.GetComponent<SpriteRenderer>().sortingLayerID;
        texto.GetComponent<MeshRenderer>().sortingOrder = (fondo.GetComponent<SpriteRenderer>().sortingOrder + 1);
    }

    void Update()
    {
        if (!closing && (needle != null))
        {
            // count grows by 6 per second, and floor(count) letters of needle are shown. For
            // example, needle "abc" after 0.25 s gives count 1.5 and shows "a"; once count passes
            // 3, it restarts at 0.
            count += Time.deltaTime * 6f;
            texto.text = text.Replace(mark + needle + mark, needle.Substring(0, Mathf.Min(Mathf.FloorToInt(count), needle.Length)));
            if (count > needle.Length)
            {
                count = 0f;
            }
        }
    }
 
    public void Show(string textId, int width, int height)
    {
        closing = false;
        needle = null;
        // For "Press %E% now", needle is "E" and the text first shows as "Press  now".
        text = Globals.GetTexts(textId)[0, 0];
        // SEGUN MARCAS, ESCRIBIR LETRA A LETRA
        if (text.Contains(mark))
        {
            // Extraer texto enmedio
            needle = text.Substring(text.IndexOf(mark) + mark.Length, text.LastIndexOf(mark) - text.IndexOf(mark) - mark.Length);
            // Eliminar marcas y texto
            texto.text = text.Replace(mark + needle + mark, "");
        }
        else
        {
            texto.text = text;
        }
        // The background scales to width by height, and both objects shift by minus a
        // two-hundredth of each, so width 400 moves them by -2.
        fondo.transform.localScale = new Vector3(width, height, 1f);
        fondo.transform.localPosition = new Vector3(-(float)width / 200, -(float)height / 200, 0f);
        texto.transform.localPosition = new Vector3(-(float)width / 200, -(float)height / 200, 0f);
        // ANIMACION
        fondo.GetComponent<FadeInScript>().enabled = true;
        texto.GetComponent<FadeInTextScript>().enabled = true;
    }

    public void Hide()
    {
        // Setting closing stops Update's typing loop while the fade-out runs.
        closing = true;
        // ANIMACION
        fondo.GetComponent<FadeOutScript>().enabled = true;
        texto.GetComponent<FadeOutTextScript>().enabled = true;
    }
}
