/*
 * Keyboard and controller handling for a menu slider. While the slider is selected, left and right
 * move the MenuSlider value by 10 within 0 to 100, and tab or the arrows move focus. Selection
 * follows MenuScript.currentButton every frame.
 */
using UnityEngine;

public class SliderNavigation : ButtonNavigation {

	void Update () {
		if(MenuScript.interaction && menuEvents.IsActive()){
			if(selected){
				if(InputManager.MenuLeft()){
					// Clamped at the ends: 5 minus 10 gives 0, and 95 plus 10 gives 100.
					GetComponent<MenuSlider>().value = Mathf.Clamp(GetComponent<MenuSlider>().value - 10, 0, 100);
				}else if(InputManager.MenuRight()){
					GetComponent<MenuSlider>().value = Mathf.Clamp(GetComponent<MenuSlider>().value + 10, 0, 100);
				}else if(InputManager.MenuShiftTab()){
					MenuScript.currentButton = leftButton.index;
				}else if(InputManager.MenuTab()){
					MenuScript.currentButton = rightButton.index;
				}else if(InputManager.MenuUp()){
					MenuScript.currentButton = upButton.index;
				}else if(InputManager.MenuDown()){
					MenuScript.currentButton = downButton.index;
				}
			}
			// When focus moved away above, index no longer matches, so the slider is unselected in
			// that same frame.
			if(index == MenuScript.currentButton){
				if(!selected)
					Select();
			}else{
				if(selected)
					Unselect();
			}
		}else{
			// When menu interaction is off or the events component is inactive, any selection is
			// dropped.
			if(selected){
				Unselect();
			}
		}
	}

	void Select(){
		selected = true;
		menuEvents.Select();
	}

	void Unselect(){
		selected = false;
		menuEvents.Unselect();
	}
		
}
