/*
 * Shows a sign's text in the text interface. The configured textId is used only in non-demo builds
 * once Settings.mementoMori is set; otherwise a fixed fallback text is shown.
 */
using UnityEngine;

public class CartelBraseroScript : MonoBehaviour, ITexto
{
	public string textId;
	
	ObjetoEscenarioScript objetoEscenarioScript;

	void Start()
	{
		objetoEscenarioScript = GetComponent<ObjetoEscenarioScript>();
	}

	public void Execute()
	{
		Globals.SetIdleAuto(transform);

		InterfazTextosScript script = Globals.interfazTextos.GetComponent<InterfazTextosScript>();
		script.objetoEscenarioScript = objetoEscenarioScript;
		// Demo builds always get the fallback, whatever mementoMori holds.
		if (!AppInit._buildDemo && Settings.mementoMori)
		{
			script.textId = textId;
			script.descriptions = Globals.GetTexts(textId);
		}
		else
		{
			script.textId = "T_CARTEL_BUHONERO1";
			script.descriptions = Globals.GetTexts("T_CARTEL_BUHONERO1");
		}

		Globals.interfazTextos.SetActive(true);
	}

	/// <summary>
	/// Both possible ids are listed, since either one can be shown.
	/// </summary>
	public string[] GetTextIds()
	{
		return new string[] { "T_CARTEL_BUHONERO1", textId };
	}
}
