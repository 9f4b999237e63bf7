using System;
using UnityEngine;
using UnityEngine.UI;

/**
 * Clase encargada de gestionar los espejos de la cabecera.
 * 
 * Se encarga de identificar el texto a mostrar en el cuadro central del espejo
 * y mandar la orden de movimiento.
 * */
public class BotonEspejo : MonoBehaviour, ITexto
{
    // Texto a mostrar en el cuadro descriptivo 
    public bool active;
    public string textId;
    public string areaId;

    public static bool interaction;
    Rect rect;
    Color color;

    bool mouseIn;

    // Inicializacion de la comprobacion de colisiones con el raton
    void OnEnable ()
    {
        // The hit box is built from the pivot position: the UI size divided by 200 gives a
        // half-size in world units, and min is then moved back by it. For example, a 100x40 rect
        // gives a size of (0.5, 0.2), so the box spans pivot-0.5 to pivot+0.5 horizontally.
        rect = new Rect();
        rect.min = transform.position;
        rect.size = GetComponent<RectTransform>().rect.size / 200;
        rect.min = rect.min - rect.size;

        mouseIn = false;

        // Alpha starts at 0 in both states, so the tint only shows while hovering; inactive
        // buttons keep a dark red tint for that moment.
        if (active) GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0);
        else GetComponentInChildren<Image>().color = new Color(0.4f, 0.1f, 0.1f, 0);
    }

    // Comprobacion de colisiones para gestionar transportes
    void Update()
    {
        // Clicks are tested against the cached rect, so if the button moves after OnEnable the hit
        // box keeps its old place until it is re-enabled.
        if (interaction && active && InputManager.MouseLeftClick() && rect.Contains(Globals.GetMousePosition()))
        {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
            Globals.interfazEspejos.GetComponent<InterfazEspejosScript>().Viajar("REFLEJO_" + textId);
        }

        Debug.DrawLine(rect.min, rect.max);
        // Hover is tracked by comparing mouseIn with the rect on every frame, and enter and exit
        // fire only on a change of state.
        if (!mouseIn && rect.Contains(Globals.GetMousePosition())) OnPointerEnter();
        else if (mouseIn && !rect.Contains(Globals.GetMousePosition())) OnPointerExit();
    }

    // Eventos de puntero //
    // Cuando el raton entra en el cuadrado del boton
    public void OnPointerEnter()
    {
        // While interaction is false, mouseIn stays unchanged, so enter fires again once
        // interaction returns.
        if (interaction)
        {
            mouseIn = true;
            color = GetComponentInChildren<Image>().color;

            if (active)
            {
                color.a = 0.25f;
                Globals.punteroScript.SetPunteroExt("Puntero-detecta");
            }
            else
            {
                color.a = 1f;
                Globals.punteroScript.SetPuntero("Puntero-error");
            }

            GetComponentInChildren<Image>().color = color;
            // An empty or null areaId leaves out the "area - " prefix.
            if (areaId != null && !areaId.Equals(""))
                InterfazEspejosScript.SetText(Globals.GetTexts(areaId, null)[0, 0] + " - " + Globals.GetTexts(textId, null)[0, 0]);
            else
                InterfazEspejosScript.SetText(Globals.GetTexts(textId, null)[0, 0]);
        }
    }

    // Cuando el raton sale del cuadrado del boton
    public void OnPointerExit()
    {
        if (interaction)
        {
            mouseIn = false;
            color = GetComponentInChildren<Image>().color;
            color.a = 0;
            GetComponentInChildren<Image>().color = color;
            Globals.punteroScript.SetPuntero("Puntero");
            InterfazEspejosScript.SetDefaultText();
        }
    }

    public string[] GetTextIds()
    {
        return new string[] { textId, areaId };
    }
}
