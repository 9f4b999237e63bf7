using System;
using UnityEngine;
using UnityEngine.UI;

/**
 * Clase encargada de gestionar los eventos de puntero de un boton generico.
 * 
 * Se encarga de resaltar el boton al pasar el raton por encima
 * y de reproducir el sonido de click.
 * */
public class ButtonEvents : MonoBehaviour
{
    public bool active;

    public static bool interaction;
    Rect rect;
    Color color;

    bool mouseIn;

    // Inicializacion de la comprobacion de colisiones con el raton
    void OnEnable()
    {
        // The hit box is the pivot position plus or minus the UI size divided by 200.
        rect = new Rect();
        rect.min = transform.position;
        rect.size = GetComponent<RectTransform>().rect.size / 200;
        rect.min = rect.min - rect.size;

        mouseIn = false;

        // Both states start fully transparent. After the first hover an active button rests at
        // alpha 0.25, not 0.
        if (active) GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0);
        else GetComponentInChildren<Image>().color = new Color(0, 0, 0, 0);
    }

    // Comprobacion de colisiones para gestionar los clicks
    void Update()
    {
        if (interaction && active && InputManager.MouseLeftClick() && rect.Contains(Globals.GetMousePosition()))
        {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuClick");
        }

        Debug.DrawLine(rect.min, rect.max);
        if (!mouseIn && rect.Contains(Globals.GetMousePosition())) OnPointerEnter();
        else if (mouseIn && !rect.Contains(Globals.GetMousePosition())) OnPointerExit();
    }

    // Eventos de puntero //
    // Cuando el raton entra en el cuadrado del boton
    public void OnPointerEnter ()
    {
        // Inactive buttons never set mouseIn, so their enter check runs again on every frame while
        // the cursor is inside, with no effect.
        if (interaction && active)
        {
            mouseIn = true;
            color = GetComponentInChildren<Image>().color;
            color.a = 0.5f;
            GetComponentInChildren<Image>().color = color;
            Globals.punteroScript.SetPunteroExt("Puntero-detecta");
        }
    }
    
    // Cuando el raton sale del cuadrado del boton
    public void OnPointerExit ()
    {
        if (interaction && active)
        {
            mouseIn = false;
            color = GetComponentInChildren<Image>().color;
            color.a = 0.25f;
            GetComponentInChildren<Image>().color = color;
            Globals.punteroScript.SetPuntero("Puntero");
        }
    }

}
