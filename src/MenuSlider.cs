/*
 * A Slider that writes its value into a given Text and gives its child Image the same hover alphas
 * as MenuEvents, 0.25 on enter and 0.125 on exit, with matching pointer changes. Hover does
 * nothing while MenuScript.interaction is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuSlider : Slider
{
    private Color color;

    public void SetText(Text text) {
        // Uses the float's default ToString, so 50 shows as "50" and a fractional value shows its
        // decimals.
        text.text = base.value.ToString();
    }

    public override void OnPointerEnter (UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (MenuScript.interaction) {
            this.color = GetComponentInChildren<UnityEngine.UI.Image>().color;
            this.color.a = 0.25f;
            GetComponentInChildren<UnityEngine.UI.Image>().color = this.color;
            Globals.punteroScript.SetPunteroExt("Puntero-detecta");
        }
    }
    
    public override void OnPointerExit (UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (MenuScript.interaction) {
            this.color = GetComponentInChildren<UnityEngine.UI.Image>().color;
            this.color.a = 0.125f;
            GetComponentInChildren<UnityEngine.UI.Image>().color = this.color;
            Globals.punteroScript.SetPuntero("Puntero");
        }
    }
}
