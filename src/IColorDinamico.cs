using UnityEngine;

/// <summary>
/// A script that drives the colour of its object's sprite. GetColor gives the colour the script
/// wants now, even while it is disabled; IsActive tells whether it is applying it; Refresh
/// rebuilds the RGB colour fields from the HSV fields edited by the developer colour picker.
/// </summary>
public interface IColorDinamico
{
	Color GetColor();
	bool IsActive();
	void Refresh();
}
