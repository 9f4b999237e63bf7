/*
 * Shows and hides a modal text box built from a background sprite and a TextMesh laid over it.
 * Awake places the text in the background's sorting layer, one order above it, so the text draws
 * on top. Show and ShowImmediate apply the same layout and content. Show turns on the fade-in
 * components of both parts, while ShowImmediate calls their SetInmediate instead. Hide and
 * HideImmediate do the same with the fade-out components.
 */
using UnityEngine;

/**
 * Script para los cuadros de texto en los scripts modal.
 *
 * */
public class CuadroTextoScript : MonoBehaviour
{
    public GameObject fondo;
    public TextMesh texto;

    void Awake() {
        // The sorting layer and order are copied from the background once, so a later change to
        // the background's sorting is not followed by the text.
        texto.GetComponent<MeshRenderer>().sortingLayerID = fondo.GetComponent<SpriteRenderer>().sortingLayerID;
        texto.GetComponent<MeshRenderer>().sortingOrder = fondo.GetComponent<SpriteRenderer>().sortingOrder + 1;
    }

    public void Show(string text, int width, int height, int fontSize, Color color) {
        fondo.transform.localScale = new Vector3(width, height, 1f);
        // The background is scaled to width by height, and both parts are shifted down by height /
        // 200. For example, a height of 100 puts both at y = -0.5.
        fondo.transform.localPosition = new Vector3(0, -(float) height / 200, 0);
        
        fondo.GetComponent<SpriteRenderer>().color = color;

        texto.transform.localPosition = new Vector3(0, -(float) height / 200, 0);
        texto.fontSize = fontSize;
        texto.text = text;

        // Nothing resets these components here, so the fade-in scripts are expected to handle
        // their own state once enabled.
        fondo.GetComponent<FadeInScript>().enabled = true;
        texto.GetComponent<FadeInTextScript>().enabled = true;
    }

    public void Hide() {
        fondo.GetComponent<FadeOutScript>().enabled = true;
        texto.GetComponent<FadeOutTextScript>().enabled = true;
    }
    
    public void ShowImmediate(string text, int width, int height, int fontSize, Color color) {
        fondo.transform.localScale = new Vector3(width, height, 1f);
        fondo.transform.localPosition = new Vector3(0, -(float) height / 200, 0);
        
        fondo.GetComponent<SpriteRenderer>().color = color;

        texto.transform.localPosition = new Vector3(0, -(float) height / 200, 0);
        texto.fontSize = fontSize;
        texto.text = text;

        // Same layout as Show, but the fades are set right away through SetInmediate instead of
        // being enabled.
        fondo.GetComponent<FadeInScript>().SetInmediate();
        texto.GetComponent<FadeInTextScript>().SetInmediate();
    }

    public void HideImmediate() {
        fondo.GetComponent<FadeOutScript>().SetInmediate();
        texto.GetComponent<FadeOutTextScript>().SetInmediate();
    }
}
