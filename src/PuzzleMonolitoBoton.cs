using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Atributos y metodos de los botones del puzzle del monolito
/// </summary>
public class PuzzleMonolitoBoton : MonoBehaviour
{
    public Image fondo;
    public Image marco;
    public Text text;
    public BoxCollider2D botonCollider;

    /// <summary>
    /// Frame colour while hovered; it stays normal while the button's collider is disabled.
    /// </summary>
    private Color over = new Color(0.914f, 0.502f, 0.24f);
    private Color normal = new Color(207 / 255f, 187 / 255f, 106 / 255f);

    private void OnMouseOver()
    {
        if (botonCollider.enabled) marco.color = over;
        else marco.color = normal;
    }

    private void OnMouseExit()
    {
        marco.color = normal;
    }
}
