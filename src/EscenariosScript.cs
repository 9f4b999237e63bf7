/*
 * Builds the static scenery registry. Each ConfiguracionEscenario child is stored under its
 * escenario name and its visible bases are hidden and made transparent. Its objects that have a
 * dynamic part are gathered into objetosDinamicos. Finally every NavegacionScript below this
 * object, inactive ones included, is initialised.
 */
using UnityEngine;
using System.Collections.Generic;

public class EscenariosScript : MonoBehaviour {

	public PrevisualizacionEscenario[] previews;
	public SpriteRenderer[] mascaras;
	public static Dictionary<string, ConfiguracionEscenario> dictionary;
	public static List<ObjetoScript> objetosDinamicos;

	[System.Serializable]
	public class PrevisualizacionEscenario {
		public string nombre;
		public tk2dBaseSprite[] basesPrincipales;
	}

	public void Init(){
		// Both statics are replaced on each Init call, dropping earlier entries.
		dictionary = new Dictionary<string, ConfiguracionEscenario>();
		objetosDinamicos = new List<ObjetoScript>();
		// Without the true argument, inactive configurations are skipped and never registered.
		foreach(ConfiguracionEscenario configuracion in GetComponentsInChildren<ConfiguracionEscenario>()){
			foreach(GameObject root in configuracion.basesVisibles){
				DisableBases(root.transform);
			}
			// Dictionary.Add throws if two configurations share an escenario name.
			dictionary.Add(configuracion.escenario, configuracion);
			foreach(ObjetoScript objeto in configuracion.GetObjetosEscenario()){
				if(objeto.objetoDinamico != null){
					objetosDinamicos.Add(objeto);
				}else if(objeto.GetComponent<IObjetoDinamico>() != null){
					objeto.objetoDinamico = objeto.gameObject;
					objetosDinamicos.Add(objeto);
				}
			}
		}
		foreach(NavegacionScript navegacionScript in GetComponentsInChildren<NavegacionScript>(true)){
			navegacionScript.Init();
		}
	}

	private void DisableBases(Transform node){
		SpriteWrapper sw = new SpriteWrapper(node.gameObject);
		if(sw.IsSprite()){
			sw.SetColor(new Color(sw.GetColor().r, sw.GetColor().g, sw.GetColor().b, 0));
			sw.gameObject.SetActive(false);
		}
		foreach(Transform child in node){
			DisableBases(child);
		}
	}

}
