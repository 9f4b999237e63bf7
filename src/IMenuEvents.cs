using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A menu control the navigation scripts can move over, select and click.
/// </summary>
public interface IMenuEvents {
	bool IsActive();
	Rect GetRect();
	UnityEvent GetOnClick();
	void Select();
	void Unselect();
	void Enable();
	void Disable();
}
