/*
 * Hands this object's text id, its ObjetoEscenarioScript and its callback to the shared text
 * interface, then opens that interface.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Behaviour for a observation-type scenery object that can show a text interface.
/// </summary>
public class ObjetoObservarTextoScript : MonoBehaviour, ITexto
{
	public string textId;
    public UnityEvent callback;
    private ObjetoEscenarioScript objetoEscenarioScript;

    void Start()
    {
        objetoEscenarioScript = GetComponent<ObjetoEscenarioScript>();
    }

    public void Execute()
    {
        Globals.SetIdleAuto(transform);
        InterfazTextosScript interfaz = Globals.interfazTextos.GetComponent<InterfazTextosScript>();
        interfaz.textId = textId;
        interfaz.objetoEscenarioScript = objetoEscenarioScript;
        // The interface receives every text for textId up front.
        interfaz.descriptions = Globals.GetTexts(textId, null, 0);
        interfaz.callback = callback;
        Globals.interfazTextos.SetActive(true);
    }

    /// <summary>
    /// Reports the single text id this object uses.
    /// </summary>
    public string[] GetTextIds()
    {
        return new string[] { textId };
    }
}
