/*
 * Shows a hover highlight and an action description for one entry of an object's action menu, and
 * on click runs that action through the owning ObjetoEscenarioScript. Hover and click respond only
 * while the owner's menu is open, it is not doing an action and the menu is not closing; exit
 * checks only the first two of these. objetoEscenarioScript must be set by other code before any
 * mouse event reaches this entry, because every handler reads it.
 */
using UnityEngine;

public class ObjetoAccionScript : MonoBehaviour {
    public string action;
    public string animationIn;
    public string animationOut;
    public string animationClick;
    public GameObject back;
    public GameObject icon;
    /// <summary>
    /// Latches the hover so OnMouseOver, which fires every frame, sets up the pointer, backdrop and
    /// text only once; it is cleared on exit and on disable so a re-enabled entry can highlight
    /// again.
    /// </summary>
    private bool mouseIn = false;

    [HideInInspector] public ObjetoEscenarioScript objetoEscenarioScript;
    [HideInInspector] public tk2dSpriteAnimator anim;
    [HideInInspector] public BoxCollider2D trigger;
    [HideInInspector] public string usingObjectWith;

    void Awake()
    {
        anim = GetComponent<tk2dSpriteAnimator>();
        trigger = GetComponent<BoxCollider2D>();
    }

    void OnEnable()
    {
        anim.Play(animationIn);
    }

    void OnDisable()
    {
        mouseIn = false;
    }

    void OnMouseUpAsButton()
    {
        if (!objetoEscenarioScript.doing && objetoEscenarioScript.actionMenu && !objetoEscenarioScript.closingMenu)
        {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/MenuAcciones/ActionOn");
            anim.Play(animationClick);
            // Runs before DoAction while doing is still false, so the guard in OnMouseExit passes
            // and the highlight and text are cleared.
            OnMouseExit();
            objetoEscenarioScript.DoAction(action, usingObjectWith);
        }
    }

    void OnMouseOver()
    {
        if (!mouseIn && !objetoEscenarioScript.doing && objetoEscenarioScript.actionMenu && !objetoEscenarioScript.closingMenu)
        {
            mouseIn = true;
            Globals.punteroScript.SetPunteroExt("Puntero-detecta");
            back.SetActive(true);

            // Any action not matched below leaves this null, which clears the text just as
            // OnMouseExit does.
            string description = null;
            switch (action)
            {
                case "coger":
                    description = Globals.GetTexts("text:/ACCION_COGER")[0, 0];
                    break;
                case "observar":
                    description = Globals.GetTexts("text:/ACCION_OBSERVAR")[0, 0];
                    break;
                case "usar":
                    description = Globals.GetTexts("text:/ACCION_INTERACTUAR")[0, 0];
                    break;
                case "escuchar":
                    description = Globals.GetTexts("text:/ACCION_ESCUCHAR")[0, 0];
                    break;
                case "combinar":
                    ObjetosScript.dictionary[usingObjectWith].LoadDescriptions(false);
                    // Joins three texts with spaces: the use text, the combined object's
                    // description at its current index, then the combine text.
                    description = Globals.GetTexts("text:/ACCION_USAR")[0, 0] + " " + ObjetosScript.dictionary[usingObjectWith].descriptions[Settings.sceneryObjects[usingObjectWith].currentDescription, 0] + " " + Globals.GetTexts("text:/ACCION_COMBINAR")[0, 0];
                    break;
            }
            objetoEscenarioScript.GetComponent<ObjetoObservarScript>().ShowCurrentDescription(description);
        }
    }

    void OnMouseExit()
    {
        if (!objetoEscenarioScript.doing && objetoEscenarioScript.actionMenu)
        {
            mouseIn = false;
            Globals.punteroScript.SetPuntero("Puntero");
            back.SetActive(false);
            objetoEscenarioScript.GetComponent<ObjetoObservarScript>().ShowCurrentDescription(null);
        }
    }
}
