using System;
using UnityEngine;
using UnityEngine.UI;

/**
 * Clase encargada de gestionar los tuneles de la cabecera.
 * 
 * Se encarga de identificar el texto a mostrar en el cuadro central del tunel
 * y mandar la orden de movimiento.
 * */
public class BotonTunel : MonoBehaviour, ITexto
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

    // Comprobacion de colisiones para gestionar transportes
    void Update()
    {
        if (interaction && active && InputManager.MouseLeftClick() && rect.Contains(Globals.GetMousePosition()))
        {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
            // The travel id is the textId with a "TUNEL_" prefix.
            Globals.interfazTuneles.GetComponent<InterfazTunelesScript>().Viajar("TUNEL_" + textId);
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
            // The tint alpha is 0.25 over active tunnels and 1 over inactive ones; exit always
            // resets it to 0.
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
                InterfazTunelesScript.SetText(Globals.GetTexts(areaId, null)[0, 0] + " - " + Globals.GetTexts(textId, null)[0, 0]);
            else
                InterfazTunelesScript.SetText(Globals.GetTexts(textId, null)[0, 0]);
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
            InterfazTunelesScript.SetDefaultText();
        }
    }

    public string[] GetTextIds()
    {
        return new string[] { textId, areaId };
    }
}
