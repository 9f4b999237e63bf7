/*
 * Sets the essence amount of each listed mask, looked up by meditation name, to zero.
 */
using UnityEngine;

public class MascaraGuaridaScript: MonoBehaviour
{
	public ObjetoScript[] mascaras;

	public void ExtraerEsencia()
	{
		foreach (var mascara in mascaras)
		{
			Settings.essenceObjects[mascara.meditationObjectName].amount = 0;
		}
	}
}
