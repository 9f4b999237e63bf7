using UnityEngine;

/// <summary>
/// Atributos y metodos de las figuras del puzzle del monolito
/// </summary>
public class PuzzleMonolitoFigura : MonoBehaviour
{
    public int index; // NUMERO DE FIGURA
    public tk2dSprite figura; // IMAGEN DE LOS CUADRADOS
    public GameObject boton; // BOTON QUE ESTA DEBAJO EN LA CAMARA
    public GameObject marco; // MARCO DEL CUADRADO
    [HideInInspector]
    public BoxCollider2D botonCollider;
    [HideInInspector]
    public bool selected;

    // COLOR QUE TOMARAN LAS FIGURAS ACTIVAS
    private Color day = new Color(0.914f, 0.502f, 0.24f);
    private Color day2 = new Color(1f, 0.836f, 0f);
    private Color night = new Color(0.184f, 0.298f, 0.788f);
    private Color night2 = new Color(0.402f, 0.505f, 0.95f);
    private Color normal = new Color(0.914f, 0.91f, 0.659f);

    private tk2dSprite botonSprite; // Son los componenentes tk2dSprite de cada uno de las partes de arriba
    private tk2dSprite marcoSprite;

    private bool mouseover; // Mouse está encima de la figura
    private bool initialized;

    private void OnEnable()
    {
        Refresh();
    }

    private void OnDisable()
    {
        mouseover = false;
    }

    /// <summary>
    /// Fetches the components lazily on first use, so Refresh is safe even when it is called before
    /// OnEnable.
    /// </summary>
    public void Refresh()
    {
        if (!initialized)
        {
            initialized = true;
            botonCollider = GetComponent<BoxCollider2D>();
            botonSprite = boton.GetComponent<tk2dSprite>();
            marcoSprite = marco.GetComponent<tk2dSprite>();
        }

        if (selected)
        {
            botonSprite.color = (index < 3) ? night2 : day2;
        } 
        else
        {
            botonSprite.color = normal;
        }

        // The frame is shown only while the mouse is over the figure and the button beneath it is
        // active.
        if (boton.activeSelf && mouseover)
        {
            marcoSprite.color = (index < 3) ? night : day;
            marco.SetActive(boton.activeSelf);
        }
        else
        {
            marco.SetActive(false);
        }
    }

    private void OnMouseOver()
    {
        // Refreshes only on entry, not on every frame the mouse stays over the figure.
        if (!mouseover)
        {
            mouseover = true;
            Refresh();
        }
    }

    private void OnMouseExit()
    {
        mouseover = false;
        Refresh();
    }
}
