/*
 * One menu panel's data: its root, ordering index, transition clip names and the buttons to focus
 * when shown.
 */
using System;
using UnityEngine;

[Serializable]
public class MenuGroup {

    public Transform menu;
    public int index;
    public string animationIn;
    public string animationOut;
    public ButtonNavigation defaultButton;
    public ButtonNavigation auxButton;

    public void On() {
        this.menu.gameObject.SetActive(true);
        // Falls back to auxButton when there is no default or it is inactive; with neither,
        // currentButton keeps its value.
        if (this.defaultButton != null && this.defaultButton.menuEvents.IsActive()) {
            MenuScript.currentButton = this.defaultButton.index;
        } else if (this.auxButton != null) {
            MenuScript.currentButton = this.auxButton.index;
        }
    }

    public void Off() {
        this.menu.gameObject.SetActive(false);
    }
}
