/*
 * While ControlsPanel.testMode is on, highlights the ControlEvents entry for the input pressed
 * this frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SteamController : MonoBehaviour {

	public ControlEvents escape;
	public ControlEvents tab;
	public ControlEvents arrows;
	public ControlEvents z;
	public ControlEvents pgup;
	public ControlEvents pgdn;
	public ControlEvents shift;
	public ControlEvents lclick;
	public ControlEvents rclick;
	
	void Update () {
		if(ControlsPanel.testMode){
			// Else-if chain: only the first matching input in this order is highlighted per frame.
			// Joystick buttons 0 and 1 stand for left and right click.
			if(Input.GetKeyDown("joystick 1 button 0")){
				lclick.Select();
			}else if(Input.GetKeyDown("joystick 1 button 1")){
				rclick.Select();
			}else if(Input.GetKeyDown(KeyCode.Escape)){
				escape.Select();
			}else if(Input.GetKeyDown(KeyCode.Tab)){
				tab.Select();
			}else if(InputManager.AnyMenuAxis()){
				arrows.Select();
			}else if(Input.GetKeyDown(KeyCode.Z)){
				z.Select();
			}else if(Input.GetKeyDown(KeyCode.PageUp)){
				pgup.Select();
			}else if(Input.GetKeyDown(KeyCode.PageDown)){
				pgdn.Select();
			}else if(Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift)){
				shift.Select();
			}
		}
	}
}
