/*
 * Each frame, shows the clock sprite for whichever of GameDawn, GameDay, GameDusk or GameNight has
 * alpha exactly 1; while phases blend, the sprite is left unchanged.
 */
using UnityEngine;

public class RelojJuicioScript : MonoBehaviour {

	public tk2dSprite sprite;

	void Update () {

		if (TimeScript.GetAlpha("GameDawn") == 1f) {
			sprite.SetSprite("PrisionRelojesManana");
		}
		else if (TimeScript.GetAlpha("GameDay") == 1f) {
			sprite.SetSprite("PrisionRelojesDia");
		}
		else if (TimeScript.GetAlpha("GameDusk") == 1f) {
			sprite.SetSprite("PrisionRelojesTarde");
		}
		else if (TimeScript.GetAlpha("GameNight") == 1f) {
			sprite.SetSprite("PrisionRelojesNoche");
		}
	}
}
