using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/**
 * Clase encargada de gestionar el texto y los clicks de los botones de transporte.
 * 
 * Se encarga de identificar el texto a mostrar en el cuadro central y de lanzar
 * el evento asociado al click de cada boton (movimiento por escenario).
 * */
public class BotonTransporte : MonoBehaviour, ITexto
{
    // Condiciones para el acceso a la localizacion y nombre de esta, respectivamente 
    public bool active;
    public string textId;
    public string areaId;
    [HideInInspector]
    public UnityEvent callback;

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

        if (active) GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0);
        else GetComponentInChildren<Image>().color = new Color(0.4f, 0.1f, 0.1f, 0);
    }

    // Comprobacion de colisiones para gestionar las ordenes de movimiento (frases de clase) al mover el raton
    void Update()
    {
        if (interaction && active && InputManager.MouseLeftClick() && rect.Contains(Globals.GetMousePosition()))
        {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
            // In the demo build only ESCENARIO_PALACIO and ESCENARIO_JARDINES invoke the callback;
            // the click sound still plays for the other destinations.
            if (callback != null)
                if (!AppInit._buildDemo || textId.Equals("ESCENARIO_PALACIO") || textId.Equals("ESCENARIO_JARDINES"))
                callback.Invoke(); // Movimiento efectivo entre escenarios
        }

            Debug.DrawLine(rect.min, rect.max); 
        if (!mouseIn && rect.Contains(Globals.GetMousePosition())) OnPointerEnter();
        else if (mouseIn && !rect.Contains(Globals.GetMousePosition())) OnPointerExit();
    }

    // Eventos de puntero //
    // Cuando el raton entra en el cuadrado del boton
    public void OnPointerEnter()
    {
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
            // This condition must match the callback gate above, so that the "not available"
            // suffix marks exactly the destinations that do nothing on click.
            if (AppInit._buildDemo && !textId.Equals("ESCENARIO_PALACIO") && !textId.Equals("ESCENARIO_JARDINES"))
                InterfazTransportesScript.SetText(Globals.GetTexts(areaId, null)[0, 0] + " - " + Globals.GetTexts(textId, null)[0, 0] + " " + Globals.GetTexts("text:/ESCENARIO_NODISPONIBLE", null)[0, 0]);
            else
                InterfazTransportesScript.SetText(Globals.GetTexts(areaId, null)[0, 0] + " - " + Globals.GetTexts(textId, null)[0, 0]);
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
            InterfazTransportesScript.SetDefaultText();
        }
    }

    public string[] GetTextIds()
    {
        return new string[] { textId, areaId };
    }
}
