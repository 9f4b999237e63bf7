/*
 * Moves the objects held as children between scenarios. RefreshReadiness fades in the children
 * whose escenario matches the target and fades out the active ones that belong to the source, and
 * the Immediate variant snaps them instead. Awake also builds a static name lookup from
 * inventoryObjects.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class ObjetosScript : MonoBehaviour, ITexto {

	/// <summary>
	/// This lookup is rebuilt in each Awake; Add throws if two inventory objects share a name.
	/// </summary>
	public static Dictionary<string, ObjetoScript> dictionary;
	public ObjetoScript[] inventoryObjects;
	public string[] essences;
	public static String usingObjectWith;

	void Awake () {
		dictionary = new Dictionary<string, ObjetoScript>();
		for(int i = 0; i < inventoryObjects.Length; i++){
			dictionary.Add (inventoryObjects[i].objectName, inventoryObjects[i]);
		}
	}

	public void RefreshReadiness(string from, string to){
		StopAllCoroutines ();
		foreach(Transform t in transform){
			SetReady (t.gameObject, from, to);
		}
	}

	public void SetReady(GameObject o, string from, string to){
		ObjetoScript os = o.GetComponent<ObjetoScript>();
		if(os.escenario.Equals (to)){
			o.SetActive (true);
			os.SetReadyOnScenery (true);
		}else if(os.escenario.Equals(from) && o.activeSelf){
			os.SetReadyOnScenery (false);
		}
	}

	public void RefreshReadinessImmediate(string from, string to){
		foreach(Transform t in transform){
			SetReadyImmediate (t.gameObject, from, to);
		}
	}

	public void SetReadyImmediate(GameObject o, string from, string to){
		ObjetoScript os = o.GetComponent<ObjetoScript>();
		if(os.escenario.Equals (to)){
			o.SetActive (true);
			os.SetReadyOnSceneryImmediate (true);
		}
		else if(os.escenario.Equals(from) && o.activeSelf){
			os.SetReadyOnSceneryImmediate (false);
		}
	}

	/// <summary>
	/// Scans the direct children one by one, and each child must carry an ObjetoScript.
	/// </summary>
	public bool Contains(string objectName) {
		foreach(Transform t in transform){
			if (objectName.Equals(t.GetComponent<ObjetoScript>().objectName))
				return true;
		}
		return false;
	}

    public string[] GetTextIds()
    {
		List<string> ids = new List<string>();
		foreach (ObjetoScript o in inventoryObjects) {
			ids.AddRange (o.GetTextIds ());
		}
		foreach (string essence in essences) {
			// Essence text ids are built as I_ESENCIA_ followed by the upper-cased essence name.
			ids.Add ("I_ESENCIA_" + essence.ToUpper ());
		}
		return ids.ToArray();
	}
}
