using UnityEngine;

/// <summary>
/// Places the inventory at its editor offset from either a screen-space anchor or the walker.
/// </summary>
public class PosicionamientoInventarioScript : MonoBehaviour
{
    // Posicion del Canvas que se traslada a la dimension del juego
    public RectTransform canvasPosition;
    // Update en cada fotograma
    public bool update;
    // Valor de posicion por defecto del inventario
    Vector3 offset;

    void Awake()
    {
        // The starting local position is kept as the offset that is added on every placement.
        offset = transform.localPosition;
    }

    void OnEnable()
    {
        SetPosition();
    }

    void LateUpdate()
    {
        if (update)
        {
            SetPosition();
        }
    }

    public void SetPosition()
    {
        Vector3 finalPos;
        if (canvasPosition != null)
        {
            finalPos = Globals.cam.ScreenToWorldPoint(canvasPosition.position);
        }
        else
        {
            // Null: Posicionar con caracol
            finalPos = Globals.caminante.transform.position;
        }
        // Uses the walker sprite's depth so the panel sorts with the character, whatever depth the
        // anchor point has.
        finalPos.z = Globals.caminanteSprite.transform.position.z;
        transform.position = offset + finalPos;
    }
}
