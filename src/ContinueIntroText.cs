/*
 * Shows one of four intro texts, picked at random on each enable.
 */
using UnityEngine;
using tk2dRuntime.TileMap;

public class ContinueIntroText : MenuText {
	private readonly string[] textIds = { "text:/T_INTRO4", "text:/T_INTRO5", "text:/T_INTRO6", "text:/T_INTRO7" };

	void OnEnable () {
		Refresh();
	}

	public void Refresh () {
		// Random.Range with int bounds excludes the maximum, so 0 to 3 covers all four ids.
		textId = textIds[Random.Range(0, 4)];
		text.text = Globals.GetTexts(textId)[index, 0];
	}
}
