using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * Clase encargada de gestionar los botones del mapa.
 * 
 * Se encarga de identificar el texto a mostrar en el titulo del mapa
 * y refrescar los botones del mapa al hacer click.
 * */
public class BotonMapa : MonoBehaviour, ITexto
{
    // Texto a mostrar en el cuadro descriptivo 
    public string textId;
    public string areaId;
    public tk2dSprite icon;
    public tk2dSprite[] destinos;

    [HideInInspector]
    public List<tk2dSprite> listaDestinos;



    Rect rect;

    bool mouseIn;

    // Inicializacion de la comprobacion de colisiones con el raton
    void OnEnable()
    {
        // The hit box is the same as the mirror's: UI size divided by 200 gives the half-extent
        // around the pivot.
        rect = new Rect();
        rect.min = transform.position;
        rect.size = GetComponent<RectTransform>().rect.size / 200;
        rect.min = rect.min - rect.size;

        mouseIn = false;
    }

    // Comprobacion de colisiones para gestionar los clicks sobre el mapa
    void Update()
    {
        // A click refreshes the map buttons for textId and is gated only by
        // MenuScript.interaction, not by the button's own flag.
        if (MenuScript.interaction && InputManager.MouseLeftClick() && rect.Contains(Globals.GetMousePosition()))
        {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
            Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().RefreshMapButtons(textId, false);
        }

        Debug.DrawLine(rect.min, rect.max);
        if (!mouseIn && rect.Contains(Globals.GetMousePosition())) OnPointerEnter();
        else if (mouseIn && !rect.Contains(Globals.GetMousePosition())) OnPointerExit();
    }

    // Eventos de puntero //
    // Cuando el raton entra en el cuadrado del boton
    public void OnPointerEnter()
    {
        if (MenuScript.interaction)
        {
            // mouseIn is only set while interaction is allowed, so a blocked hover is retried on
            // the next frame.
            mouseIn = true;
            Globals.punteroScript.SetPunteroExt("Puntero-detecta");

            if (areaId != null && !areaId.Equals(""))
                Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().tituloMapa.text = Globals.GetTexts(areaId, null)[0, 0] + " - " + Globals.GetTexts(textId, null)[0, 0];
            else
                Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().tituloMapa.text = Globals.GetTexts(textId, null)[0, 0];
        }
    }

    // Cuando el raton sale del cuadrado del boton
    public void OnPointerExit()
    {
        if (MenuScript.interaction)
        {
            mouseIn = false;
            Globals.punteroScript.SetPuntero("Puntero");
            // On exit the map title is cleared to empty rather than set to a default text.
            Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().tituloMapa.text = "";
        }
    }

    public string[] GetTextIds()
    {
        return new string[] { textId, areaId };
    }
}
