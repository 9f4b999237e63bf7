/*
 * A language picker: on enable it highlights the profile's language button, and on a change it
 * saves the new code through MenuScript and refreshes the panel's texts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionsPanel : MonoBehaviour
{
    public Text[] langButtons;

    private Dictionary<string, int> langs;
    private Color color;

    // Use this for initialization
    void Awake()
    {
        // Maps each language code to its position in langButtons; SelectLanguage needs the code to
        // be a key here.
        this.langs = new Dictionary<string, int>() {
            {"en", 0},
            {"es", 1}
        };
    }

    void OnEnable()
    {
        this.SelectLanguage(Settings.GetCurrentProfile().lang);
    }

    public void SetLanguage(string langId) {
        if (!Settings.GetCurrentProfile().lang.Equals(langId)) {
            Globals.menu.GetComponent<MenuScript>().SetLanguage(langId);
            this.SelectLanguage(langId);
            // Only active MenuText children are refreshed, since inactive ones are not returned
            // here; those re-read their text in OnEnable.
            foreach (MenuText menuText in GetComponentsInChildren<MenuText>()) {
                menuText.Refresh();
            }
        }
    }

    private void SelectLanguage(string langId) {
        // Every button is reset to white first, then the selected one gets a fixed highlight RGB,
        // with each alpha kept.
        foreach (Text langButton in this.langButtons) {
            this.color = langButton.color;
            this.color.r = this.color.g = this.color.b = 1;
            langButton.color = this.color;
        }

        this.color = this.langButtons[this.langs[langId]].color;
        this.color.r = 240f/255f;
        this.color.g = 198f/255f;
        this.color.b = 116f/255f;
        this.langButtons[this.langs[langId]].color = this.color;
    }
}
