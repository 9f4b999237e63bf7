using UnityEngine;
using UnityEngine.UI;

/**
 * Script para ajustar el modo de escalado del CanvasScaler dependiendo de la relacion de aspecto de la ventana de juego.
 *
 * */
public class CanvasScalerMatch : MonoBehaviour
{
    CanvasScaler scaler;

    void Awake()
    {
        scaler = GetComponent<CanvasScaler>();
    }

    void Update()
    {
        // Windows wider than 16:9 match the height and narrower ones match the width, so the
        // reference layout always fits inside the screen.
        if (((float) Screen.width / (float) Screen.height) > (16f / 9f))
        {
            scaler.matchWidthOrHeight = 1;
        }
        else
        {
            scaler.matchWidthOrHeight = 0;
        }
    }
}
