/*
 * Describes one scenery area and switches it on or off. Awake gathers the sprites under
 * basesVisibles into bases, and Init and Reset both walk that list, so Awake must run first. Init
 * shows the bases, the transitions, navigation, path and object root, and sets zoom, ambience and
 * music. Reset hides them again and fires disableCallback. Both use GetObjetosEscenario, which
 * builds the area's object list once from baseObjetosActiva's children plus any SharedObjects list
 * and keeps it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfiguracionEscenario : MonoBehaviour, ITexto {
	
	public string escenario;
	public string sonidosAmbiente;
	public string musica;
	public GameObject[] basesVisibles;
	public TransicionEscenario[] transicionesActivas;
	public GameObject navegacionActiva;
	public GameObject caminoActivo;
	public GameObject baseObjetosActiva;
	public float minZoom = 0.7f;
	public bool wind = true;
	public UnityEngine.Events.UnityEvent disableCallback;
	public bool indoor;
	public bool secret;
	public string textId;
	public string areaAstral;
	public Color colorAstral;
	[HideInInspector]
	public List<SpriteWrapper> bases;
	[HideInInspector]
	public bool astralFX;
	/// <summary>
	/// Filled on the first GetObjetosEscenario call and never rebuilt, so objects added under the
	/// root later are not included.
	/// </summary>
	private ObjetoScript[] objetosEscenario;
	
	void Awake(){
		bases = new List<SpriteWrapper>();
		foreach(GameObject root in basesVisibles){
			AddBases(root.transform);
		}
	}
	
	/// <summary>
	/// Depth-first walk that keeps a node only when its wrapper IsSprite; children of non-sprite
	/// nodes are still visited.
	/// </summary>
	private void AddBases(Transform node){
		SpriteWrapper sw = new SpriteWrapper(node.gameObject);
		if(sw.IsSprite()){
			bases.Add(sw);
		}
		foreach(Transform child in node){
			AddBases(child);
		}
	}
	
	public void Init(){
		// Zoom is only raised, never lowered: a factor of 0.5 with minZoom 0.7 zooms to 0.7, while
		// a factor of 1 is left alone.
		if(Globals.zoomScript.GetZoomFactor() < minZoom){
			Globals.zoomScript.Zoom(minZoom, 0.4f);
		}
		Globals.environmentSoundManager.SetAmbientEvents(sonidosAmbiente);
		Globals.environmentSoundManager.SetMusicEvents(musica);
		foreach(SpriteWrapper sw in bases){
			sw.gameObject.SetActive(true);
			// Masked bases are shown by enabling their mask instead of changing alpha.
			if(sw.spriteMask != null){
				sw.spriteMask.enabled = true;
			}else{
				// Starts from the current RGB at full alpha, but the first active IColorDinamico
				// on the object supplies the whole color instead.
				Color newColor = new Color(sw.GetColor().r, sw.GetColor().g, sw.GetColor().b, 1);
				foreach(IColorDinamico cd in sw.gameObject.GetComponents<IColorDinamico>()){
					if(cd.IsActive()){
						newColor = cd.GetColor();
						break;
					}
				}
				sw.SetColor(newColor);
			}
		}
		foreach(TransicionEscenario transicion in transicionesActivas){
			transicion.gameObject.SetActive(true);
			transicion.active = true;
		}
		navegacionActiva.SetActive(true);
		caminoActivo.SetActive(true);
		baseObjetosActiva.SetActive(true);
		foreach(ObjetoScript objeto in GetObjetosEscenario()){
			objeto.gameObject.SetActive(true);
			objeto.SetReadyOnSceneryImmediate(true);
		}
		// Runs after every object is marked ready, so the refresh for the current scenery sees
		// them all.
		Globals.objetos.GetComponent<ObjetosScript>().RefreshReadinessImmediate(null, Settings.scenery);
		if(baseObjetosActiva.GetComponent<SharedObjects>() != null){
			foreach(GameObject sharedScripts in baseObjetosActiva.GetComponent<SharedObjects>().sharedScripts){
				sharedScripts.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Undoes Init: bases get alpha 0 or their mask disabled, and objects lose readiness before
	/// their root is deactivated.
	/// </summary>
	public void Reset(){
		foreach(SpriteWrapper sw in bases){
			sw.gameObject.SetActive(false);
			if(sw.spriteMask != null){
				sw.spriteMask.enabled = false;
			}else{
				sw.SetColor(new Color(sw.GetColor().r, sw.GetColor().g, sw.GetColor().b, 0));
			}
		}
		foreach(TransicionEscenario transicion in transicionesActivas){
			transicion.gameObject.SetActive(false);
			transicion.active = false;
		}
		navegacionActiva.SetActive(false);
		caminoActivo.SetActive(false);
		foreach(ObjetoScript objeto in GetObjetosEscenario()){
			objeto.SetReadyOnSceneryImmediate(false);
		}
		baseObjetosActiva.SetActive(false);
		if(baseObjetosActiva.GetComponent<SharedObjects>() != null){
			foreach(GameObject sharedScripts in baseObjetosActiva.GetComponent<SharedObjects>().sharedScripts){
				sharedScripts.SetActive(false);
			}
		}
		// UnityEvent listeners run last, after the whole area is hidden.
		if(disableCallback != null){
			disableCallback.Invoke();
		}
	}
	
	/// <summary>
	/// Shared objects are appended after the root's children, including inactive children because
	/// of the true argument.
	/// </summary>
	public ObjetoScript[] GetObjetosEscenario(){
		if(objetosEscenario == null){
			List<ObjetoScript> objetos = new List<ObjetoScript>();
			objetos.AddRange(baseObjetosActiva.GetComponentsInChildren<ObjetoScript>(true));
			if(baseObjetosActiva.GetComponent<SharedObjects>() != null){
				objetos.AddRange(baseObjetosActiva.GetComponent<SharedObjects>().sharedObjects);
			}
			objetosEscenario = objetos.ToArray();
		}
		return objetosEscenario;
	}

	public List<SpriteWrapper> GetBases(){
		return bases;
	}

	/// <summary>
	/// Wraps the single textId as an array for ITexto.
	/// </summary>
	public string[] GetTextIds(){
		return new string[]{textId};
	}
}
