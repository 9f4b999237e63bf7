/*
 * Shows one row, column 0, of the text table named by textId, re-reading it on every enable;
 * NextText moves through the rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuText : MonoBehaviour, ITexto
{
    public string textId;
    protected Text text;
    protected int index;

    void Awake () {
        this.index = 0;
        this.text = GetComponent<Text>();
    }

    void OnEnable()
    {
        this.Refresh();
    }

    public void Refresh()
    {
        this.text.text = Globals.GetTexts(this.textId)[this.index, 0];
    }

    public bool NextText() {
        // Example with 3 rows: at index 0 and 1 it advances and returns true, and at 2 it wraps to
        // 0 and returns false. The new row shows only after Refresh or a re-enable.
        if (this.index < Globals.GetTexts(this.textId).GetLength(0) - 1) {
            this.index ++;
            return true;
        }
        this.index = 0;
        return false;
    }

    public string[] GetTextIds() {
        return new string[]{this.textId};
    }
}
