/*
 * Makes a scenery object react to the pointer. When the pointer first enters, it works out which
 * actions apply and picks a default action if exactly one fits; a left click then runs that action
 * at once or opens a shared action menu. The menu lists the allowed actions plus combine entries
 * for held inventory objects. Running an action may first walk the character toward
 * navigationPoint and wait, then invokes the matching UnityEvent. The fields ready, doing,
 * waiting, actionMenu and mouseIn, together with static flags on NavegacionScript and
 * InterfacesCaminanteScript, coordinate hover, menu, approach and abort, while Update closes the
 * menu or aborts a pending approach.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ObjetoEscenarioScript : AjusteProfundidad, IAjusteProfundidad
{
	/// <summary>
	/// Added to the world y to give the local z in SetProfundidad, and returned as the Y depth
	/// offset; ForgeObject recomputes it from the aura height.
	/// </summary>
	public float offsetProfundidad;

	public GameObject efectos;
	public GameObject aura;
	/// <summary>
	/// For actions other than "coger", the character walks to navigationPoint only when this is
	/// above 0 and the current distance exceeds it; "coger" with a value above 0.01 always
	/// approaches to 0.01.
	/// </summary>
	public float maxDistance;
	public bool accuracy;
	/// <summary>
	/// Names taken from sortedActions; the menu shows them in sortedActions order. A single entry
	/// becomes the default action when no combine object is held.
	/// </summary>
	public string[] allowedActions;
	public UnityEvent accionCoger;
	public UnityEvent accionObservar;
	public UnityEvent accionUsar;
	public UnityEvent accionEscuchar;	
	public GameObject navigationPoint;
	/// <summary>
	/// '+'-separated inventory object names; each one held gets its own combine entry in the menu,
	/// keyed by that name in Globals.acciones.
	/// </summary>
	public string usableWithObject;
	public UnityEvent accionCombinar;
	public bool objetoAstral;
	public bool skipApproach;
	public bool ignorePathColliders;

	/// <summary>
	/// Fixed display order of the built-in menu entries. Keys of Globals.acciones not in this list
	/// are treated as temporary combine entries and destroyed when the menu closes.
	/// </summary>
	readonly string[] sortedActions = new string[5] { "observar", "usar", "coger", "escuchar", "combinar" };

	[HideInInspector]
	public ObjetoScript objScript;
	[HideInInspector]
	public bool ready;
	[HideInInspector]
	public bool actionMenu;
	[HideInInspector]
	public bool doing;
	[HideInInspector]
	public bool waiting;
	[HideInInspector]
	public bool mouseIn;
	[HideInInspector]
	public bool closingMenu;
	[HideInInspector]
	public bool forged;

	/// <summary>
	/// Null means a click opens the menu. mouseover and mousedown hold the pointer clips chosen by
	/// SetPointerAnimations.
	/// </summary>
	string defaultAction;
	string mouseover;
	string mousedown;

	public float GetOffsetX()
	{
		return 0;
	}

	public float GetOffsetY()
	{
		return offsetProfundidad;
	}

	void Awake()
	{
		// Read by the meditation checks in OnMouseOver and by ObjetoEscucharScript.
		objScript = GetComponentInParent<ObjetoScript>();
	}

	void Start()
	{
		SetProfundidad();
	}

	void OnEnable()
	{
		// Clears hover state so a re-enabled object does not start out as hovered.
		mouseIn = false;
		Globals.mouseOverObject = false;
	}

	void OnDisable()
	{
		// The pointer is reset only when no interaction is locked, so a busy cursor set elsewhere
		// stays.
		if (Globals.puntero != null && !InterfacesCaminanteScript.interactionLock)
		{
			Globals.punteroScript.SetPuntero("Puntero");
		}

		if (Globals.interfazIdentificacion != null)
		{
			Globals.interfazIdentificacion.SetActive(false);
		}
	}

	/// <summary>
	/// Runs each frame the pointer is over the collider. The first frame (mouseIn false) sets up
	/// actions and calls MouseEnter; later frames wait for a left click.
	/// </summary>
	void OnMouseOver()
	{
		// Check if the player is in the astral plane and the object isn't astral, or the player is invisible
		if (( CaminanteObjetosScript.planoAstral && !objetoAstral )  ||  CaminanteObjetosScript.invisible )
		{
			return;
		}

		// Check if the player is clicking over a root layer's pixel
		foreach( ObjetoScript objeto in Globals.navegacionEscenarioActivo.pathColliders )
		{			
			// A visible, non-interactive path collider under the pointer hides this object, unless
			// ignorePathColliders is set.
			if ( !ignorePathColliders  &&  objeto.IsVisibleOnScenery()  &&  !objeto.interactivePathCollider  &&  objeto.pathCollider.OverlapPoint((Vector2) Globals.GetMousePosition() ) )
			{
				return;
			}
		}

		if (BarraSuperiorScript.opening || InterfacesCaminanteScript.meditation)
		{
			// An existing hover is ended so the pointer and description do not linger while the
			// top bar opens or meditation runs.
			if (mouseIn)
			{
				MouseExit();
			}
			return;
		}

		if (ready && NavegacionScript.navigation && !InterfacesCaminanteScript.actionMenu && !BarraSuperiorScript.mouseOverTopbar)
		{
			if (!mouseIn && !Globals.transicionEscenario)
			{
				// Set posible actions
				// Check for "escuchar" action
				if (objScript.objetoMeditacion != null)
				{
					// "escuchar" is removed when meditation is off, or when the essence type is
					// neither "custom" nor "hilada" and its stored amount is 0. For example, type
					// "custom" with amount 0 still keeps it; a dynamic essence otherwise decides
					// by IsEssenceActive.
					if (!Settings.meditation || (!objScript.objetoMeditacionScript.tipoEsencia.Equals("custom")
					&& !objScript.objetoMeditacionScript.tipoEsencia.Equals("hilada")
					&& Settings.essenceObjects[objScript.meditationObjectName].amount==0))
					{
						RemoveAction("escuchar");
					}
					else if (objScript.objetoDinamico!=null && objScript.objetoDinamico.GetComponent<IEsenciaDinamica>()!=null)
					{
						if (objScript.objetoDinamico.GetComponent<IEsenciaDinamica>().IsEssenceActive())
						{
							AddAction("escuchar");
						}
						else
						{
							RemoveAction("escuchar");
						}
					}
					else
					{
						AddAction("escuchar");
					}
				}
				
				// Check for default action based on allowed actions
				if (forged)
				{
					// Forged objects default to "coger" whatever allowedActions holds.
					SetDefaultAction("coger");
				}
				else if (!IsUsableWithObject() && allowedActions.Length == 1)
				{
					SetDefaultAction(allowedActions[0]);
				}
				else
				{
					UnsetDefaultAction();
				}

				// mouseover is null when there is no default, which makes MouseEnter show
				// "Puntero-detecta".
				MouseEnter(mouseover);
			}
			else if (mouseIn && InputManager.MouseLeftClick())
			{
				if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
				{
					// Runs as its own coroutine, so the top bar hides while the action or menu
					// starts.
					StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
				}
				
				if (defaultAction == null)
				{
					OpenMenu();
				}
				else
				{
					StartCoroutine(DoDefaultAction());
				}
			}
		}
		else if (mouseIn)
		{
			mouseIn = false;
		}
	}

	void MouseEnter(string anim)
	{
		Globals.mouseExitObject = false;
		Globals.mouseOverObject = true;
		mouseIn = true;

		if (defaultAction != null)
		{
			string accion = null;

			// A default without a case here, such as "combinar", leaves accion null, the same as
			// having no default.
			switch (defaultAction)
			{
				case "coger":
					accion = Globals.GetTexts("text:/ACCION_COGER")[0, 0];
					break;
				case "observar":
					accion = Globals.GetTexts("text:/ACCION_OBSERVAR")[0, 0];
					break;
				case "usar":
					accion = Globals.GetTexts("text:/ACCION_INTERACTUAR")[0, 0];
					break;
				case "escuchar":
					accion = Globals.GetTexts("text:/ACCION_ESCUCHAR")[0, 0];
					break;
			}
			
			GetComponent<ObjetoObservarScript>().ShowCurrentDescription(accion);
		}
		else
		{
			GetComponent<ObjetoObservarScript>().ShowCurrentDescription(null);
		}

		if (anim != null)
		{
			Globals.punteroScript.SetPunteroAccion(anim);
		}
		else
		{
			Globals.punteroScript.SetPunteroExt("Puntero-detecta");
		}

		// Only forged objects have active effects; the marker switches to its hover clip and
		// MouseExit switches it back.
		if (efectos != null && efectos.activeSelf)
		{
			efectos.GetComponent<tk2dSpriteAnimator>().Play("MarcadorObjetoForjadoMouseOver");
		}
	}

	void OnMouseExit()
	{
		// While the menu is open the hover is cleared by OpenMenuSub, so exit is ignored here.
		if (mouseIn && ready && NavegacionScript.navigation && !InterfacesCaminanteScript.actionMenu)
		{
			MouseExit();
		}
	}

	void MouseExit()
	{
		Globals.mouseExitObject = true;
		mouseIn = false;
		Globals.interfazIdentificacion.SetActive(false);
		
		if (InterfacesCaminanteScript.interactionLock)
		{
			Globals.punteroScript.SetPuntero("Puntero-espera");
		}
		else
		{
			Globals.punteroScript.SetPuntero("Puntero");
		}

		Globals.mouseOverObject = false;

		if (efectos != null && efectos.activeSelf)
		{
			efectos.GetComponent<tk2dSpriteAnimator>().Play("MarcadorObjetoForjado");
		}
	}

	/// <summary>
	/// With the menu fully open and idle, Escape or a click outside the menu closes it and restores
	/// navigation; otherwise, during an approach or hover, abort input is checked.
	/// </summary>
	void Update()
	{
		if (actionMenu && !doing && !closingMenu)
		{
			if (InputManager.Escape())
			{
				StartCoroutine(CloseMenuSub(true));
				return;
			}

			// The menu bounds are turned into screen points so they can be compared with the
			// screen-space mouse position.
			Vector2 minView = Globals.cam.WorldToScreenPoint(Globals.menuAcciones.GetComponent<MeshRenderer>().bounds.min);
			Vector2 maxView = Globals.cam.WorldToScreenPoint(Globals.menuAcciones.GetComponent<MeshRenderer>().bounds.max);

			if (InputManager.GetMousePosition().x < minView.x || InputManager.GetMousePosition().x > maxView.x
			|| InputManager.GetMousePosition().y < minView.y || InputManager.GetMousePosition().y > maxView.y)
			{
				Globals.punteroScript.SetPunteroExt("Puntero-cerrar");

				if (InputManager.MouseLeftClick())
				{
					StartCoroutine(CloseMenuSub(true));
				}
			}
			else if (Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-cerrar"))
			{
				Globals.punteroScript.SetPuntero("Puntero");
			}
		}
		else
		{
			if (waiting && Aborting())
			{
				Abort();
			}
			else if (mouseIn && Globals.abortAction)
			{
				Abort();
			}
		}
	}

	/// <summary>
	/// True on Globals.abortAction, Escape, a click off this object, or any axis input. Only the
	/// click and axis cases release interactionLock here.
	/// </summary>
	bool Aborting()
	{
		if (Globals.abortAction)
		{
			return true;
		}

		if (InputManager.Escape())
		{
			return true;
		}

		if (InputManager.MouseLeftClick() && !mouseIn)
		{
			InterfacesCaminanteScript.interactionLock = false;
			return true;
		}

		if (InputManager.AnyAxis())
		{
			InterfacesCaminanteScript.interactionLock = false;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Setting ready ends the StopMoving wait and clearing doing makes DoActionSub skip the event;
	/// navigation flags are left as they are.
	/// </summary>
	void Abort()
	{
		ready = true;
		doing = false;
		waiting = false;
		mouseIn = false;

		if (forged && efectos != null && efectos.activeSelf)
		{
			efectos.GetComponent<tk2dSpriteAnimator>().Play("MarcadorObjetoForjado");
		}
	}

	/// <summary>
	/// Locks input, plays the click clip and sound, waits 0.3 s, then clears hover state one frame
	/// later before running defaultAction.
	/// </summary>
	IEnumerator DoDefaultAction()
	{
		ready = false;
		doing = true;
		NavegacionScript.navigation = false;
		InterfacesCaminanteScript.interactionLock = true;
		// Clears any pending approach target; StopMoving later treats maxDistance 0 as the end of
		// a walk.
		NavegacionScript.maxDistance = 0;
		NavegacionScript.gotoObject = false;
		Globals.SetIdle();
		Globals.puntero.GetComponent<tk2dSpriteAnimator>().Play(mousedown);

		SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/MenuAcciones/ActionOn", true);
		yield return new WaitForSeconds(0.3f);

		if (efectos != null && efectos.activeSelf)
		{
			efectos.GetComponent<tk2dSpriteAnimator>().Play("MarcadorObjetoForjado");
		}

		Globals.punteroScript.SetPuntero("Puntero");
		yield return new WaitForEndOfFrame();
		Globals.mouseExitObject = true;
		Globals.mouseOverObject = false;
		mouseIn = false;

		StartCoroutine(DoActionSub(defaultAction));
	}

	/// <summary>
	/// Takes the same lock as DoDefaultAction but without the pointer clip or delay;
	/// usingObjectWith is only used by "combinar".
	/// </summary>
	public void DoAction(string action, string usingObjectWith = null)
	{
		ready = false;
		doing = true;
		NavegacionScript.navigation = false;
		InterfacesCaminanteScript.interactionLock = true;
		NavegacionScript.maxDistance = 0;
		NavegacionScript.gotoObject = false;

		StartCoroutine(DoActionSub(action, usingObjectWith));
	}

	IEnumerator DoActionSub(string action, string usingObjectWith = null)
	{
		// "observar" skips hiding the description, closing the menu and approaching, and runs in
		// place.
		if (!action.Equals("observar"))
		{
			Globals.interfazIdentificacion.SetActive(false);

			if (actionMenu)
			{
				// Closes without restoring navigation, so the lock holds for the action; the waits
				// cover the menu fades.
				yield return new WaitForSeconds(0.3f);
				CloseMenu(false);
				yield return new WaitForSeconds(0.6f);
			}

			if (!skipApproach)
			{
				// Example: character at x 2 and navigationPoint at x 1 gives target x 1.15, so the
				// approach ends on the character's side of the point.
				if (action.Equals("coger") && maxDistance > 0.01f)
				{
					waiting = true;
					NavegacionScript.maxDistance = 0.01f;

					// Check whether to approach the object from the left or right
					if (Globals.caminante.transform.position.x > navigationPoint.transform.position.x)
					{
						NavegacionScript.objectPos = new Vector3(navigationPoint.transform.position.x + 0.15f, navigationPoint.transform.position.y);
					}
					else
					{
						NavegacionScript.objectPos = new Vector3(navigationPoint.transform.position.x - 0.15f, navigationPoint.transform.position.y);
					}

					NavegacionScript.gotoObject = true;
					NavegacionScript.navigation = true;
					// Ends when ready is set, as by Abort, or when maxDistance reads 0 while
					// doing.
					yield return new WaitUntil(StopMoving);
					waiting = false;
				}
				else if (maxDistance > 0 && GetDistance() > maxDistance)
				{
					waiting = true;
					NavegacionScript.maxDistance = maxDistance;
					NavegacionScript.accuracy = accuracy;
					NavegacionScript.objectPos = navigationPoint.transform.position;
					NavegacionScript.gotoObject = true;
					NavegacionScript.navigation = true;
					yield return new WaitUntil(StopMoving);
					waiting = false;
				}
			}
		}

		// After an abort doing is false, so no event fires.
		if (doing)
		{
			NavegacionScript.navigation = false;
			NavegacionScript.path.Clear();
			Globals.punteroScript.SetPuntero("Puntero-espera");

			if (!action.Equals("observar"))
			{
				MouseExit();
				Globals.zoomScript.Zoom(1, 0.4f);
			}

			switch (action)
			{
				case "coger":
					accionCoger.Invoke();
					break;
				case "observar":
					accionObservar.Invoke();
					break;
				case "usar":
					accionUsar.Invoke();
					break;
				case "escuchar":
					accionEscuchar.Invoke();
					break;
				case "combinar":
					// Stored in the static field before invoking so the combine handler can read
					// which object is used.
					ObjetosScript.usingObjectWith = usingObjectWith;
					accionCombinar.Invoke();
					break;
			}
		}
	}

	bool StopMoving()
	{
		return ready || (doing && NavegacionScript.maxDistance == 0);
	}

	public void OpenMenu()
	{
		SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
		StartCoroutine(OpenMenuSub());
	}

	public void CloseMenu(bool navigation)
	{
		StartCoroutine(CloseMenuSub(navigation));
	}

	/// <summary>
	/// Each entry moves 0.15 right while the background shifts left by 0.08 and 0.07 in turn from
	/// 0.08. Example: three entries give background x −0.15 and dimX 58.
	/// </summary>
	IEnumerator OpenMenuSub()
	{
		InterfacesCaminanteScript.actionMenu = true;
		ready = false;
		InterfacesCaminanteScript.interactionLock = true;
		NavegacionScript.navigation = false;
		NavegacionScript.SetAuto(false);
		Globals.SetIdle();
		Globals.punteroScript.SetPuntero("Puntero-espera");
		yield return new WaitForEndOfFrame();
		Globals.mouseExitObject = true;
		Globals.mouseOverObject = false;
		mouseIn = false;

		Vector3 actionPos = Vector3.zero;
		Vector3 actionBackgroundPos = new Vector3(0.08f, 0, -200);
		int i = 0;

		// Calcular posiciones para las acciones disponibles
		foreach (string action in sortedActions)
		{
			// Iterating sortedActions and testing allowedActions keeps the fixed display order.
			if (System.Array.Exists<string>(allowedActions, (string el) => el.Equals(action)))
			{
				Globals.acciones[action].gameObject.transform.localPosition = actionPos;
				Globals.acciones[action].gameObject.SetActive(true);
				actionPos.x += 0.15f;

				if (i%2==0)
				{
					actionBackgroundPos.x -= 0.08f;
				}
				else
				{
					actionBackgroundPos.x -= 0.07f;
				}

				i++;
			}
		}

		// Crear nuevas acciones combinar-objeto, si existen
		if (usableWithObject != null && usableWithObject.Length>0)
		{
			string[] objetos = usableWithObject.Split('+');

			foreach (string objeto in objetos)
			{
				if (Settings.inventoryObjects.Contains(objeto))
				{
					// Clones the combinar entry under the same parent as the built-in entries and
					// registers it under the object name.
					Transform action = Instantiate(Globals.acciones["combinar"].transform, Globals.acciones["observar"].gameObject.transform.parent);
					action.localPosition = actionPos;
					action.gameObject.SetActive(true);

					//añadir el script a la lista
					Globals.acciones.Add(objeto, action.GetComponent<ObjetoAccionScript>());

					//establecer la imagen del objeto del inventario correspondiente a la acción combinarObjeto
					Globals.acciones[objeto].icon.GetComponent<tk2dSprite>().SetSprite(ObjetosScript.dictionary[objeto].spriteInventario);
					//indicar el objeto a añadir
					Globals.acciones[objeto].usingObjectWith = objeto;
					//Controlar estado
					ObjetosScript.dictionary[objeto].RegisterStatus();

					actionPos.x += 0.15f;

					if (i%2==0)
					{
						actionBackgroundPos.x -= 0.08f;
					}
					else
					{
						actionBackgroundPos.x -= 0.07f;
					}

					i++;
				}
			}
		}

		// Establecer dimensiones y posiciones del la acción (y el menú, si es necesario) según el nº de acciones
		float dimX = (i * 15) + 13;
		Globals.menuAcciones.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(dimX, 20);
		Globals.acciones["observar"].gameObject.transform.parent.localPosition = actionBackgroundPos;

		//Posiciones posibles del menú según el área de la cámara
		var areaCamara = new Rect
		{
			min = Globals.cam.ViewportToWorldPoint(new Vector3(0f, 0f, 0f)),
			max = Globals.cam.ViewportToWorldPoint(new Vector3(1f, 1f, 0f))
		};

		float zoom = Globals.cam.GetComponent<tk2dCamera>().ZoomFactor;
		// Shrinks the camera rect so the menu fits. Example: dimX 58 and zoom 1 trims 0.34 from
		// each side, 0.45 from the bottom and 0.15 from the top.
		areaCamara.min = new Vector2(areaCamara.min.x + ((dimX / (200 * zoom)) + (0.05f / zoom)), areaCamara.min.y + (0.45f / zoom));
		areaCamara.max = new Vector2(areaCamara.max.x - ((dimX / (200 * zoom)) + (0.05f / zoom)), areaCamara.max.y - (0.15f / zoom));

		// Comprobar si la pos de la posición del ratón está dentro del área de la cámara
		Vector3 menupos = Globals.GetMousePosition();

		// Clamps the pointer position to the shrunk rect, axis by axis.
		if (!areaCamara.Contains(menupos))
		{
			if (menupos.x < areaCamara.min.x)
			{
				menupos.x = areaCamara.min.x;
			}
			else if (menupos.x > areaCamara.max.x)
			{
				menupos.x = areaCamara.max.x;
			}

			if (menupos.y < areaCamara.min.y)
			{
				menupos.y = areaCamara.min.y;
			}
			else if (menupos.y > areaCamara.max.y)
			{
				menupos.y = areaCamara.max.y;
			}
		}

		// Ajustar la posición del menú respecto al objeto
		menupos.z = transform.position.z;
		Globals.menuAcciones.transform.position = menupos;

		// Asignar el objeto actual a todas las acciones
		foreach (ObjetoAccionScript accion in Globals.acciones.Values)
		{
			accion.objetoEscenarioScript = this;
		}

		// Abrir menú
		Globals.menuAcciones.GetComponent<FadeInScript>().enabled = true;
		Globals.menuAcciones.SetActive(true);
		SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/MenuAcciones/MenuAccionesAbrir", true);
		// Waits for the fade-in before enabling the triggers; actionMenu is set last so Update
		// starts close checks only once the menu is open.
		yield return new WaitForSeconds(0.6f);

		Globals.punteroScript.SetPuntero("Puntero");

		// Activar los triggers de las acciones visibles
		foreach (ObjetoAccionScript accion in Globals.acciones.Values)
		{
			if (accion.gameObject.activeSelf)
			{
				accion.trigger.enabled = true;
			}
		}

		actionMenu = true;
	}

	IEnumerator CloseMenuSub(bool navigation)
	{
		// Stops Update from starting a second close while this one runs.
		closingMenu = true;
		Globals.punteroScript.SetPuntero("Puntero-espera");

		// Ocultar descripción
		Globals.interfazIdentificacion.SetActive(false);
		
		// Cerrar menú de acciones
		SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/MenuAcciones/MenuAccionesCerrar", true);
		Globals.menuAcciones.GetComponent<FadeOutScript>().enabled = true;

		// Cerrar las acciones activas
		foreach (var accion in Globals.acciones)
		{
			if (accion.Value.gameObject.activeSelf)
			{
				accion.Value.back.SetActive(false);
				accion.Value.anim.Play(accion.Value.animationOut);

				// Combine entries also fade their inventory icon.
				if (!System.Array.Exists<string>(sortedActions, (string el) => el.Equals(accion.Key)))
				{
					accion.Value.icon.GetComponent<FadeOutScript>().enabled = true;
				}
			}
		}

		yield return new WaitForSeconds(0.6f);

		// Ocultar acciones activas y ajustar su posición
		foreach (var accion in Globals.acciones)
		{
			// Combine clones are destroyed; built-in entries are hidden, reset to zero and their
			// triggers disabled.
			if (!System.Array.Exists<string>(sortedActions, (string el) => el.Equals(accion.Key)))
			{
				Destroy(accion.Value.gameObject);				
			}			
			else if (accion.Value.gameObject.activeSelf)
			{
				accion.Value.gameObject.SetActive(false);
				accion.Value.gameObject.transform.localPosition = Vector3.zero;
				accion.Value.trigger.enabled = false;
			}
		}

		// Eliminar acciones combinarObjeto
		if (usableWithObject != null && usableWithObject.Length > 0)
		{
			string[] objetos = usableWithObject.Split('+');

			foreach (string objeto in objetos)
			{
				// Drops the combine keys after the loop so the dictionary is not changed while
				// being enumerated.
				Globals.acciones.Remove(objeto);
			}
		}

		Globals.menuAcciones.SetActive(false);
		actionMenu = false;

		// true gives control back to the player; DoActionSub passes false so the lock holds for
		// the action.
		if (navigation)
		{
			InterfacesCaminanteScript.interactionLock = false;
			NavegacionScript.navigation = true;
			ready = true;
		}

		mouseIn = false;
		closingMenu = false;
		InterfacesCaminanteScript.actionMenu = false;
	}

	/// <summary>
	/// Except for "GloboAerostatico", the depth offset comes from the aura height and
	/// navigationPoint drops by the same offset. Example: aura local y 0.4 with offset 0.15 gives
	/// offsetProfundidad 0.25.
	/// </summary>
	public void ForgeObject(float offset = 0.15f)
	{
		forged = true;
		GetComponent<FadeInScript>().enabled = true;

		// El globo aerostatico no tiene aura
		if (!GetComponentInParent<ObjetoScript>().objectName.Equals("GloboAerostatico"))
		{
			offsetProfundidad = aura.transform.localPosition.y - offset;
			SetProfundidad();

			// Ajustar ubicación
			Vector3 pos = navigationPoint.transform.localPosition;
			pos.y -= offset;
			navigationPoint.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Shows the marker and aura, starts levitation except on "GloboAerostatico", and makes the
	/// object clickable.
	/// </summary>
	public void ForgeObjectEffect()
	{
		// El globo aerostatico no tiene aura ni efecto de levitación
		if (!GetComponentInParent<ObjetoScript>().objectName.Equals("GloboAerostatico"))
		{
			GetComponent<ObjetoLevitacionScript>().enabled = true;
		}

		efectos.SetActive(true);
		efectos.GetComponent<tk2dSpriteAnimator>().Play("MarcadorObjetoForjado");
		aura.SetActive(true);
		aura.GetComponent<FadeInScript>().enabled = true;
		ready = true;
	}

	public void SetReady()
	{
		// Cancels a pending SetReadySub or DisableSub, so the latest of SetReady and Disable wins.
		CancelInvoke();
		Invoke("SetReadySub", 0.5f);
	}

	void SetReadySub()
	{
		ready = true;
	}

	public void Disable()
	{
		// ready drops at once; the object deactivates 0.6 s later.
		ready = false;
		CancelInvoke();
		Invoke("DisableSub", 0.6f);
	}

	void DisableSub()
	{
		gameObject.SetActive(false);
	}

	float GetDistance()
	{
		// Vector2 conversion ignores z.
		return Vector2.Distance(Globals.caminante.transform.position, navigationPoint.transform.position);
	}

	public void SetProfundidad()
	{
		// Example: world y 1.2 with offset 0.25 gives local z 1.45.
		Vector3 pos = transform.localPosition;
		pos.z = transform.position.y + offsetProfundidad;
		transform.localPosition = pos;
	}

	public void SetInteractiveAndVisibleOnScenery(bool visible)
	{
		GetComponent<MeshRenderer>().enabled = visible;
		GetComponent<Collider2D>().enabled = visible;
	}

	public void SetInteractiveOnScenery(bool interactive)
	{
		GetComponent<Collider2D>().enabled = interactive;
	}

	public void SetVisibleOnScenery(bool visible)
	{
		GetComponent<MeshRenderer>().enabled = visible;
	}

	public bool IsInteractiveAndVisibleOnScenery()
	{
		return GetComponent<Collider2D>().enabled && GetComponent<MeshRenderer>().enabled;
	}

	public bool IsInteractiveOnScenery()
	{
		return GetComponent<Collider2D>().enabled;
	}

	public bool IsVisibleOnScenery()
	{
		return GetComponent<MeshRenderer>().enabled;
	}



	///<summary>
	/// Establecer una acción por defecto
	/// </summary> 
	public void SetDefaultAction( string action )
	{
		defaultAction = action;
		// A "combinar" or unknown action leaves the previous pointer clips in place.
		SetPointerAnimations();
	}

	///<summary>
	/// Eliminar la acción por defecto
	/// </summary> 
	public void UnsetDefaultAction()
	{		
		defaultAction = null;
		mouseover = null;
		mousedown = null;
	}

	///<summary>
	/// Establecer objetos que se pueden combinar
	/// </summary> 
	public void SetUsableWithObject( string obj )
	{
		usableWithObject = obj;
	}

	///<summary>
	/// Añadir una acción permitida
	/// </summary> 
	public void AddAction( string action )
	{
		// Appends only if absent; order matters for allowedActions[0] when it becomes the default.
		var actions = new List<string>(allowedActions);

		if (!actions.Contains(action))
		{
			actions.Add(action);
			allowedActions = actions.ToArray();
		}
	}

	///<summary>
	/// Eliminar una acción existente
	/// </summary> 
	public void RemoveAction( string action )
	{
		var actions = new List<string>(allowedActions);

		if (actions.Contains(action))
		{
			actions.Remove(action);
			allowedActions = actions.ToArray();
		}
	}



	/// <summary>
	/// Establece las animaciones del puntero en base a la acción por defecto
	/// </summary>
	void SetPointerAnimations()
	{
		switch( defaultAction )
		{
			case "coger":
				mouseover = "AccionPrimaria/Coger";
				mousedown = "AccionPrimaria/CogerClick";
				break;
			case "observar":
				mouseover = "AccionPrimaria/Observar";
				mousedown = "AccionPrimaria/ObservarClick";
				break;
			case "usar":
				mouseover = "AccionPrimaria/Usar";
				mousedown = "AccionPrimaria/UsarClick";
				break;
			case "escuchar":
				mouseover = "AccionPrimaria/3Oido";
				mousedown = "AccionPrimaria/3OidoClick";
				break;
		}
	}

	/// <summary>
	/// True when any listed name is held. Example: "A+B" with inventory ["B"] returns true at B.
	/// With DevController._autoInventory set, the inventory is cleared and refilled with the listed
	/// names up to Globals.inventoryMax, returning true if any was added.
	/// </summary>
	bool IsUsableWithObject()
	{
		bool usable = false;

		if (usableWithObject != null && usableWithObject.Length>0)
		{
			string[] objetos = usableWithObject.Split('+');

			if (DevController._autoInventory)
			{
				Settings.inventoryObjects.Clear();
			}
			
			foreach (string objeto in objetos)
			{
				if (DevController._autoInventory && !Settings.inventoryObjects.Contains(objeto) && Settings.inventoryObjects.Count < Globals.inventoryMax)
				{
					Settings.inventoryObjects.Add(objeto);
					usable = true;
				}
				else if (Settings.inventoryObjects.Contains(objeto))
				{
					return true;
				}
			}
		}

		return usable;
	}
}
