/*
 * Sends the walker to navigationPoint through NavegacionScript's static flags, then waits until
 * the path is empty. After that it marks the scene object ready and releases the interaction lock.
 */
using UnityEngine;
using System.Collections;

public class GoToObjectScript : MonoBehaviour {

	public Transform navigationPoint;

	private ObjetoEscenarioScript objetoEscenarioScript;

	void Start(){
		// Filled in Start, so calling Execute before Start would find it null.
		objetoEscenarioScript = GetComponent<ObjetoEscenarioScript>();
	}

	public void Execute(){
		StartCoroutine(ExecuteSub());
	}

	IEnumerator ExecuteSub(){
		NavegacionScript.objectPos = navigationPoint.transform.position;
		NavegacionScript.gotoObject = true;
		NavegacionScript.navigation = true;
		// Polled each frame; control resumes only once NavegacionScript.path has no points left.
		yield return new WaitWhile(() => NavegacionScript.path.Count > 0);
		objetoEscenarioScript.doing = false;
		objetoEscenarioScript.ready = true;
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
	}
}
