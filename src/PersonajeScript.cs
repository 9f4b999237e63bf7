/*
 * Holds a character's dialogue setup and opens the shared dialogue interface for it. The
 * character's state lives in Settings.characters under characterName and is created once from the
 * inspector values. Because of that, the current text id is read from there and can differ from
 * the textId field after the first registration.
 */
using UnityEngine;

public class PersonajeScript : MonoBehaviour, IEventoSonido, ITexto
{
    public string characterName;
    public string textId;
    public string soundEvent;
    public Color textColor = Color.white;
    public bool ignoreMementoMori;
    public bool restoreInteraction;
    [HideInInspector]
    public ObjetoEscenarioScript objetoEscenarioScript;

    public string[] GetEventosSonido() {
        return new string[] { soundEvent };
    }

    private void Awake()
    {
        objetoEscenarioScript = GetComponentInChildren<ObjetoEscenarioScript>(true);
    }

    private void OnEnable()
    {
        RegisterStatus();
    }

    public void RegisterStatus()
    {
        // Existing entries are left untouched, so state stored under this name survives
        // re-enabling and is shared by other instances with the same name; a null textId is stored
        // as an empty string.
        if (!Settings.characters.ContainsKey(characterName))
        {
            Settings.characters.Add(characterName, new PersonajeEstado());
            string textId = (this.textId ?? "");
            Settings.characters[characterName].textId = textId;
            Settings.characters[characterName].initialTextId = textId;
            Settings.characters[characterName].ignoreMementoMori = ignoreMementoMori;
        }
    }

    /// <summary>
    /// Parameterless form that uses the default fades and colour.
    /// </summary>
    public void Execute()
    {
        Execute(true);
    }

    public void Execute(bool fadeIn = true, bool fadeOut = true, bool white = false)
    {
        // Registers first so the lookups below cannot miss, fills the controller from the stored
        // state rather than the field, and activates the interface only after everything is set.
        RegisterStatus();
        InterfazDialogosScript dialogController = Globals.interfazDialogos.GetComponent<InterfazDialogosScript>();
        dialogController.restoreInteraction = restoreInteraction;
        dialogController.textId = Settings.characters[characterName].textId;
        dialogController.objetoEscenarioScript = objetoEscenarioScript;
        dialogController.descriptions = Globals.GetTexts(Settings.characters[characterName].textId);
        dialogController.soundEvent = soundEvent;
        dialogController.fadeIn = fadeIn;
        dialogController.fadeOut = fadeOut;
        // white overrides the character's own text colour.
        if (white)
        {
            dialogController.textColor = Color.white;
        }
        else
        {
            dialogController.textColor = textColor;
        }
                
        Globals.interfazDialogos.SetActive(true);
    }

    /// <summary>
    /// Returns the inspector text id, not the current one kept in Settings.
    /// </summary>
    public string[] GetTextIds()
    {
        return new string[] { textId };
    }
}
