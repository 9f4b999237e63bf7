/*
 * Unlocks text-collection achievements. Check tests each group from the static constructor against
 * Settings.texts. CheckAllTexts and CheckAllDialogs count distinct text ids in the current
 * profile's texts or dialogs, and unlock a profile achievement when the count equals the game
 * total.
 */
using System.Collections.Generic;
using System;



public class LogroGrupoTextos {
	// Cada logro se desbloquea cuando todos los textos de su grupo están entre los textos guardados.
	public static Dictionary<string, string[]> groups;
	
	public static void Check() {

		// Every complete group reaches SaveAchievement on every call, including groups completed
		// on earlier calls.
		foreach (KeyValuePair<string, string[]> kv in groups) {
			bool barrick = true;
			foreach (string textId in kv.Value) {
				if (!Settings.texts.Exists((SerializableSettings.Text t) => { return t.textId.Equals(textId); })) {
					barrick = false;
					break;
				}
			}
			if (barrick) Settings.SaveAchievement(kv.Key);
		}
	}
	
	public static void CheckAllTexts() {
		List<string> logTextos = new List<string>();
		foreach (SerializableSettings.Text t in Settings.GetCurrentProfile().texts) {
			if (!logTextos.Contains(t.textId))
				logTextos.Add(t.textId);
		}
		// Duplicates count once and the test is exact equality: ids {a, a, b} count 2, which
		// unlocks only if Globals.total_texts is 2.
		if (Globals.total_texts == logTextos.Count)
			Settings.SaveProfileAchievement("LOGRO_TEXTOS");
	}
	
	public static void CheckAllDialogs() {
		List<string> logTextos = new List<string>();
		foreach (SerializableSettings.Text t in Settings.GetCurrentProfile().dialogs) {
			if (!logTextos.Contains(t.textId))
				logTextos.Add(t.textId);
		}
		if (Globals.total_dialogs == logTextos.Count)
			Settings.SaveProfileAchievement("LOGRO_DIALOGOS");
	}
	
	/// <summary>
	/// Group contents are fixed here, before the class is first used.
	/// </summary>
	static LogroGrupoTextos() {
		groups = new Dictionary<string, string[]>();
		groups.Add("LOGRO_MANFORJA", new string[] { "T_MANUAL_FORJA1", "T59ANT" });
		groups.Add("LOGRO_PRIMAVERBA", new string[] { "TPV_01ANT", "TPV_03ANT", "TPV_05ANT", "TPV_07ANT", "TPV_09ANT", "TPV_11ANT", "TPV_13ANT", "TPV_15ANT", "TPV_17ANT", "TPV_19ANT", "TPV_21ANT", "TPV_23ANT", "T3MAR", "T4MAR" });
		groups.Add("LOGRO_PRIMAREGNUM", new string[] { "TPR_01ANT", "TPR_03ANT", "TPR_05ANT", "TPR_07ANT" });
		groups.Add("LOGRO_SALMODIA", new string[] { "TSR_01ANT", "TSR_03ANT", "TSR_05ANT", "TSR_06ANT", "TSR_07ANT", "TSR_08ANT" });
		groups.Add("LOGRO_6MANDATOS", new string[] { "T10MAR", "T10BMAR", "T10CMAR", "T10DMAR", "T10EMAR", "T10FMAR" });
	}
}
