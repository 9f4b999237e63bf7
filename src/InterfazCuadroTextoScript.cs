/*
 * Places a text box at a given canvas position and shows or hides it, with animated or immediate
 * variants; the animated hide disables the box after 0.6 seconds unless a later show cancels it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*
 * Se encarga de mostrar un cuadro de texto, superior o inferior. 
 */
public class InterfazCuadroTextoScript : MonoBehaviour
{
    public CuadroTextoScript textoSuperior;
    private Coroutine hideCoroutine;

    public void ShowText(string text, int x, int y, int width, int height, int fontSize, Color color)
    {
        Vector2 auxPosition = new Vector2(x, y);
        GetComponent<PosicionamientoInventarioScript>().canvasPosition.anchoredPosition = auxPosition;
        // Cancelling the pending hide keeps an earlier HideText from disabling the box that is
        // being shown.
        if (hideCoroutine != null) StopCoroutine(hideCoroutine);
        textoSuperior.gameObject.SetActive(true);
        textoSuperior.Show(text, width, height, fontSize, color);
    }

    public void HideText()
    {
        // The handle is kept so that a following show can stop this delayed deactivation.
        hideCoroutine = StartCoroutine(HideTextSub());
    }

    public void ShowTextImmediate(string text, int x, int y, int width, int height, int fontSize, Color color)
    {
        Vector2 auxPosition = new Vector2(x, y);
        GetComponent<PosicionamientoInventarioScript>().canvasPosition.anchoredPosition = auxPosition;
        if (hideCoroutine != null) StopCoroutine(hideCoroutine);
        textoSuperior.gameObject.SetActive(true);
        textoSuperior.ShowImmediate(text, width, height, fontSize, color);
    }

    public void HideTextImmediate()
    {
        textoSuperior.HideImmediate();
        textoSuperior.gameObject.SetActive(false);
    }

    private IEnumerator HideTextSub()
    {
        textoSuperior.Hide();
        yield return new WaitForSeconds(0.6f);
        textoSuperior.gameObject.SetActive(false);
    }
}
