/*
 * Animates a sliding door and its shadow while active or forceClose is set. The door slides from
 * from to to while the sombra clip height drops from 1 to 0, and the reverse happens on closing.
 * Opening starts when the walker stands in an opening area. Closing starts when the walker is
 * outside areaCierre and the shadow isn't fully shut; forceClose ignores areaCierre. The opening
 * and closing flags keep a motion running for duration seconds once begun. If the walker reaches
 * an opening area while the door is shut, Update holds the walker and its saved path until the
 * door has opened.
 */
using UnityEngine;

public class PuertaOscuraScript : MonoBehaviour, IEventoSonido {

	public ObjetoEscenarioScript objetoEscenario;
	public Transform puerta;
	public tk2dClippedSprite sombra;
	public MeshRenderer sombraDelante;
	public float speed = 1;
	public float shadowSpeed = 1;
	public bool active;
	public Transform navigationPoint;
	public Collider2D pathCollider;
	public Collider2D areaInterior, areaAperturaIzq, areaAperturaDer, areaCierre;
	public Vector2 from, to;
	public float duration;
    public string soundEventOpen;
    public string soundEventClose;
	/// <summary>
	/// opened is true once the shadow is fully cleared. waiting means the walker is held until that
	/// happens, and forceClose clears itself when a closing finishes.
	/// </summary>
	[HideInInspector] public bool opened, waiting, opening, closing, forceClose;

	/// <summary>
	/// A copy of the navigation path taken while the walker is held, restored once the door opens.
	/// </summary>
	Vector3[] path;
	Vector3 vAux;
	/// <summary>
	/// Seconds elapsed in the current opening or closing; reset when each one begins.
	/// </summary>
	float t;

	// devuelve una lista con los eventos de sonido que hay
	public string[] GetEventosSonido() {
		// Either entry may be null or blank. Update checks for that before playing a sound.
		return new string[] { soundEventOpen, soundEventClose };
	}

	void OnEnable() {
		// pathCollider is on only when the walker starts outside areaInterior.
		if(areaInterior.OverlapPoint(Globals.caminante.transform.position)) {
			pathCollider.enabled = false;
		} else {
			pathCollider.enabled = true;
		}
		
		// An active door entered from an opening area starts fully open: the door is at to, the
		// shadow height is 0, the blocking collider is off and the door is drawn in Escenario at
		// order 7. Otherwise it starts shut with shadow height 1.
		if(active && (areaAperturaIzq.OverlapPoint(Globals.caminante.transform.position) || areaAperturaDer.OverlapPoint(Globals.caminante.transform.position))) {
			puerta.localPosition = to;
			Rect clipRect = sombra.ClipRect;
			clipRect.height = 0;
			sombra.ClipRect = clipRect;
			opened = true;
			opening = false;
			closing = false;
			waiting = false;
			GetComponent<Collider2D>().enabled = false;
			puerta.GetComponent<MeshRenderer>().sortingLayerName = "Escenario";
			puerta.GetComponent<tk2dSprite>().SortingOrder = 7;
			sombraDelante.enabled = false;
		} else {
			puerta.localPosition = from;
			Rect clipRect = sombra.ClipRect;
			clipRect.height = 1;
			sombra.ClipRect = clipRect;
			opened = false;
			opening = false;
			closing = false;
			waiting = false;
			GetComponent<Collider2D>().enabled = true;
			puerta.GetComponent<MeshRenderer>().sortingLayerName = "PersonajesYObjetos";
			puerta.GetComponent<tk2dSprite>().SortingOrder = 0;
			sombraDelante.enabled = true;
		}
	}

	void Update() {
		if(Globals.teletransporteEscenario) { return; }

		// Moves navigationPoint to areaAperturaIzq when the walker is inside areaInterior,
		// otherwise to areaAperturaDer.
		if(areaInterior.OverlapPoint(Globals.caminante.transform.position)) {
			navigationPoint.position = areaAperturaIzq.transform.position;
		} else {
			navigationPoint.position = areaAperturaDer.transform.position;
		}
		
		if(forceClose || active) {
			// The outer test enters when no closing is running and one of three holds: an opening
			// is running, the walker is in areaCierre (forceClose skips this), or the shadow is
			// fully shut. Inside it, nothing happens unless an opening is running or the walker is
			// in an opening area of a not fully open door. Every other case falls through to
			// closing.
			if(!closing && (opening || (!forceClose && areaCierre.OverlapPoint(Globals.caminante.transform.position)) || sombra.ClipRect.height >= 1)) {
				if(!opening && (closing || (!areaAperturaIzq.OverlapPoint(Globals.caminante.transform.position) && !areaAperturaDer.OverlapPoint(Globals.caminante.transform.position)) || sombra.ClipRect.height <= 0)) {

				} else {
					// The first frame of an opening resets t and draws the door in front. It also
					// hides sombraDelante and plays the open sound when one is set.
					if(!opening) {
						t = 0;
						opening = true;
						puerta.GetComponent<MeshRenderer>().sortingLayerName = "Escenario";
						puerta.GetComponent<tk2dSprite>().SortingOrder = 7;
						sombraDelante.enabled = false;

						if(soundEventOpen != null && !soundEventOpen.Trim().Equals("")) {
							SoundManager.PlayOneShot(soundEventOpen, true);
						}
					}
					// The door moves speed units per second and snaps to to within 0.01. The
					// shadow shrinks shadowSpeed per second; for example, with shadowSpeed 2 a
					// full shadow clears in 0.5 s.
					vAux = Vector2.MoveTowards(puerta.localPosition, to, Time.deltaTime * speed);
					if(Vector2.Distance(puerta.localPosition, to) <= 0.01f) {
						vAux = to;
					}
					puerta.localPosition = vAux;
					Rect clipRect = sombra.ClipRect;
					clipRect.height -= Time.deltaTime * shadowSpeed;
					t += Time.deltaTime;
					// Once the shadow is gone the door counts as opened and its collider turns
					// off. A held walker then gets the pointer, navigation and interaction back
					// and resumes any saved path automatically.
					if(clipRect.height <= 0) {
						clipRect.height = 0;
						opened = true;
						GetComponent<Collider2D>().enabled = false;
						if(waiting) {
							Globals.abortAction = false;
							Globals.punteroScript.SetPuntero("Puntero");
							Globals.interfazIdentificacion.SetActive(false);
							waiting = false;
							NavegacionScript.navigation = true;
							InterfacesCaminanteScript.interactionLock = false;
							if(path != null) {
								NavegacionScript.path = new System.Collections.Generic.List<Vector3>(path);
								NavegacionScript.SetAuto(true);
							}
						}
					}
					sombra.ClipRect = clipRect;
					// The opening flag stays on for duration seconds, even after the shadow has
					// cleared, and pathCollider is turned off when it ends.
					if(t >= duration) {
						opening = false;
						pathCollider.enabled = false;
					}
				}
			} else {
				// On the first frame of a closing, opened is cleared and the blocking collider
				// comes back. pathCollider follows the same inside/outside rule as OnEnable, and
				// the close sound plays if set.
				if(!closing) {
					t = 0;
					closing = true;
					opened = false;
					GetComponent<Collider2D>().enabled = true;
					if(areaInterior.OverlapPoint(Globals.caminante.transform.position)) {
						pathCollider.enabled = false;
					} else {
						pathCollider.enabled = true;
					}
					puerta.GetComponent<MeshRenderer>().sortingLayerName = "Escenario";
					puerta.GetComponent<tk2dSprite>().SortingOrder = 7;
					sombraDelante.enabled = false;

					if(soundEventClose != null && !soundEventClose.Trim().Equals("")) {
						SoundManager.PlayOneShot(soundEventClose, true);
					}
				}
				vAux = Vector2.MoveTowards(puerta.localPosition, from, Time.deltaTime * speed);
				if(Vector2.Distance(puerta.localPosition, from) <= 0.01f) {
					vAux = from;
				}
				puerta.localPosition = vAux;
				Rect clipRect = sombra.ClipRect;
				// The shadow grows back at shadowSpeed per second, clamped at 1.
				clipRect.height += Time.deltaTime * shadowSpeed;
				t += Time.deltaTime;
				if(clipRect.height >= 1) {
					clipRect.height = 1;
				}
				sombra.ClipRect = clipRect;
				// After duration seconds the door returns to PersonajesYObjetos at order 0 behind
				// sombraDelante, and a forced close is cleared.
				if(t >= duration) {
					closing = false;
					puerta.GetComponent<MeshRenderer>().sortingLayerName = "PersonajesYObjetos";
					puerta.GetComponent<tk2dSprite>().SortingOrder = 0;
					sombraDelante.enabled = true;
					if(forceClose) {
						forceClose = false;
					}
				}
			}
		}

		// Holds a walker that reaches an opening area of a shut door outside auto-navigation. The
		// first such frame only raises abortAction. A later frame, with it still raised, saves the
		// path, locks input and turns the walker to face the door.
		if(active && !NavegacionScript.autoNavigation && !opened && !waiting) {
			if(areaAperturaIzq.OverlapPoint(Globals.caminante.transform.position) || areaAperturaDer.OverlapPoint(Globals.caminante.transform.position)) {
				if(!Globals.abortAction) {
					Globals.abortAction = true;
				} else {
					waiting = true;
					path = null;
					// An empty path leaves path null, so no auto-navigation resumes after opening.
					if(NavegacionScript.path.Count > 0) {
						path = NavegacionScript.path.ToArray();
					}
					NavegacionScript.maxDistance = 0;
					NavegacionScript.gotoObject = false;
					Globals.interfazIdentificacion.SetActive(false);
					NavegacionScript.navigation = false;
					InterfacesCaminanteScript.interactionLock = true;
					Globals.punteroScript.SetPuntero("Puntero-espera");
					if(areaAperturaDer.OverlapPoint(Globals.caminante.transform.position)) {
						Globals.SetIdleLeft();
					} else {
						Globals.SetIdleRight();
					}
				}
			}
		}
	}

	public void UsarPuerta() {
		StartCoroutine(UsarPuertaSub());
	}

	System.Collections.IEnumerator UsarPuertaSub() {
		// An inactive door plays a refusal instead of opening: the walker faces left, denies and
		// lowers the head, about 2.6 s in all.
		if(!active) {
			Globals.SetIdleLeft();
			yield return new WaitForSeconds(1f);
			Globals.SetIdle();
			Globals.caminanteAnimator.Play("Denying");
			yield return new WaitForSeconds(1f);
			Globals.caminanteAnimator.Play("SadHeadFront");
			yield return new WaitForSeconds(.6f);
		}

		// These run whether or not the door is active, so the interaction always ends with control
		// returned.
		GetComponent<ObjetoEscenarioScript>().doing = false;
		GetComponent<ObjetoEscenarioScript>().ready = true;
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
	}
}
