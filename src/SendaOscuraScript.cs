using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//Para las sendas oscuras, esta script se encarga de la interacción con ellas y la animación de los tuneles
public class SendaOscuraScript : MonoBehaviour, IObjetoDinamico
{
	//Ciempies que bloquea el paso y las variables necesarias de su animación de ataque
	public ObjetoScript ciempies;
	/// <summary>
	/// Must be the scene counterpart of ciempies; Reset and MuerteSub toggle its visibility
	/// directly.
	/// </summary>
	public ObjetoEscenarioScript ciempiesEscObj;
	//otros objetos de la animación
	public GameObject petardo;
	public GameObject ojos;
	//otros insectos que atacan
	public ObjetoScript[] insectos;

	public string transportId; //Identificador único que se usa para el staus de esta senda y conbtrolar progreso de logros

	[Header("Animations")]
	public bool invertir1; //variables de las animaciones a las que pueden llamar las distintas partes del proceso
	public string anim1;
	public string animSfx1;
	public bool invertir2;
	public string anim2;
	public string animSfx2;
	public bool invertir3;
	public string anim3;
	public string animSfx3;
	public bool invertir4;
	public string anim4;
	public string animSfx4;
	public bool invertir5;
	public string anim5;
	public bool invertir6;
	public string anim6;
	public string animSfx6;

	[HideInInspector]
	public ObjetoScript objScript;
	/// <summary>
	/// Both fields are filled lazily in RegisterStatus, so Reset must run before Execute or either
	/// coroutine, or they stay null.
	/// </summary>
	PersonajeMovimientoScript movimientoCaminante;
	CiempiesMortalScript ciempiesScript;

	//REGISTRO DE STATUS
	public void RegisterStatus()
	{
		if(objScript == null)
		{
			objScript = GetComponent<ObjetoScript>();
			movimientoCaminante = GetComponent<PersonajeMovimientoScript>();
			ciempiesScript = ciempies.GetComponent<CiempiesMortalScript>();
		}

		//Guarda registro del Objeto por primera vez si no existe, si lo usa alguna vez ya contará
		if (!Settings.sceneryObjects.ContainsKey(objScript.objectName))
		{
			// New tunnels start as "PROTEGIDA", so the insects guard them until a firecracker sets
			// "VACIO".
			Settings.sceneryObjects.Add(objScript.objectName, new ObjetoEstado("PROTEGIDA", objScript.ignoreMementoMori));
		}
	}

	//RESET ESTADO
	public void Reset()
	{
		RegisterStatus();
		objScript.RegisterStatus();
		// The centipede starts hidden in both states; it is only shown during the death scene.
		ciempiesEscObj.SetVisibleOnScenery(false); //Se reajusta o se prepara la visibilidad del ciempies y los demás insectos dependiendo de si ya has dejado el camino libre o no
		if("PROTEGIDA".Equals(Settings.sceneryObjects[objScript.objectName].Status))
		{
			ojos.SetActive(true);
			foreach(ObjetoScript c in insectos)
			{
				c.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
				c.SetVisibleOnScenery(true);
				//El movimiento no se enciende hasta que ataca
				c.GetComponent<PersonajeMovimientoScript>().Reset();
				c.GetComponent<PersonajeMovimientoScript>().enabled=false;
			}
			// The "A+B" string lists both objects that can be offered; UsarObjeto then acts on
			// whichever one is used.
			objScript.objetoEscenarioScript.SetUsableWithObject("MapaSubterraneo+PetardoFlamigero"); //Mientras está protegida se ofrece usar el mapa o el petardo para espantar a los insectos
		}
		else
		{
			ojos.SetActive(false);
			foreach(ObjetoScript c in insectos)
			{
				c.SetVisibleOnScenery(false);
				c.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
				c.GetComponent<PersonajeMovimientoScript>().enabled=false;
			}
			objScript.objetoEscenarioScript.SetUsableWithObject("MapaSubterraneo"); //Con el camino libre solo puede usarse el mapa
		}
	}
	
	public void Execute() //objeto interactuado, controlado por la senda oscura
	{
		// Holding MapaSubterraneo always opens the map, even while the insects still guard the
		// tunnel, so death comes only without the map.
		if(Settings.inventoryObjects.Contains("MapaSubterraneo")) //si tiene el mapa interactúa como si fuera a usar los mapas
		{
			UsarMapa();
		}
		else
		{
			if("PROTEGIDA".Equals(Settings.sceneryObjects[objScript.objectName].Status)) //si el Ciempies no se ha ido le dice al paso de las moscas con una animación
			{
				StartCoroutine(MuerteSub());
			}
			else //sino, animación de ir pasando y viaje hasta su tunel pareja
			{
				// Without the map, a cleared tunnel always leads to this one fixed destination.
				StartCoroutine(ViajarSub("TUNEL_ESCENARIO_GUARIDA_MIEDO"));
			}
		}
	}

	private IEnumerator MuerteSub()
	{
		//Animación de las moscas atacandole y el caminante anonadado. Muerte sorda
		if (invertir1)
		{
			Globals.FlipWanderer(true);
		}
		if (!string.IsNullOrEmpty(animSfx1))
		{
			SoundManager.PlayOneShot(animSfx1, true);
		}
		Globals.caminanteAnimator.Play(anim1);
		yield return new WaitForSeconds(1f);
		if (invertir1)
		{
			Globals.FlipWanderer(false);
		}
		Globals.SetIdle();
		yield return new WaitForSeconds(1f);
		// pathFinding is turned off so the flies go straight to their points; it is turned back on
		// after the second approach in both coroutines.
		movimientoCaminante.personaje.GetComponent<PersonajeNavegacionScript>().pathFinding=false; //Activa los movimientos concretos de las moscas hacia el caminante sin seguir el paso del punto de navegación
		movimientoCaminante.Reset();
		movimientoCaminante.enabled = true;
		movimientoCaminante.NextPoint(); //las moscas se acercan al caminante
		// Waits until the navigation component disables itself on reaching its point; if it never
		// does, this coroutine hangs.
		yield return new WaitWhile(() => movimientoCaminante.personaje.GetComponent<PersonajeNavegacionScript>().enabled);
		movimientoCaminante.enabled = false; //cuando llegan a su punto se detienen y vuelven al estado inicial
		if (invertir2)
		{
			Globals.FlipWanderer(true);
		}
		if (!string.IsNullOrEmpty(animSfx2))
		{
			SoundManager.PlayOneShot(animSfx2, true);
		}
		Globals.caminanteAnimator.Play(anim2);
		// Only the "Sitting" animation gets the extra 0.8 s, so the buzzing starts once the walker
		// is kneeling.
		if (anim2.Equals("Sitting")) //Espera a que el caminante se ponga de rodillas para declencar el zumbido de las moscas, que hacinan el ruido
		{
			yield return new WaitForSeconds(0.8f);
		}
		// A flip is undone here only when step 3 won't reuse it; when both are set, the flip
		// carries on through step 3 and is undone after anim3.
		if(invertir2 && !invertir3)
		{
			Globals.FlipWanderer(false);
		}
		// The scale is reset to Vector3.one before every centipede animation and move, and
		// mirrored only for animations when invertir is set, so a flip never carries into a move.
		ciempiesScript.sprite.scale = Vector3.one;
		ciempiesEscObj.SetVisibleOnScenery(true);
		if (ciempiesScript.surgir) //el ciempies surge, si tiene la animación preparada
		{
			if (ciempiesScript.invertir)
			{
				ciempiesScript.sprite.scale = new Vector3(-1,1,1);
			}
			ciempiesScript.animator.Play("CiempiesSurge");
			yield return new WaitForSeconds(0.6f);
		}
		ciempiesScript.sprite.scale = Vector3.one;
		//El ciempies empieza a acercarse al caminante sin seguir el paso por nodos de navegación
		ciempiesScript.Reset();
		ciempiesScript.NextPoint();
		yield return new WaitWhile(() => ciempies.GetComponent<PersonajeNavegacionScript>().enabled);
		ciempiesScript.sprite.scale = Vector3.one;
		if (ciempiesScript.invertir)
		{
			ciempiesScript.sprite.scale = new Vector3(-1,1,1);
		}
		ciempiesScript.animator.Play("CiempiesEspera"); //al llegar el ciempies se coloca a la espera
		yield return new WaitForSeconds(0.4f);
		if (invertir3 && !invertir2)
		{
			Globals.FlipWanderer(true);
		}
		if (!string.IsNullOrEmpty(animSfx3))
		{
			SoundManager.PlayOneShot(animSfx3, true);
		}
		Globals.caminanteAnimator.Play(anim3); //el caminante se da la vuelta, y cubre su cabeza
		if(invertir3)
		{
			Globals.FlipWanderer(false);
		}
		yield return new WaitForSeconds(0.1f); //pequeña espera tras el tiempo que el ciempies ha tardado en recorrer distancia
		SoundManager.PlayOneShot("event:/FX/Animales/CiempiesPica", true);
		ciempiesScript.animator.Play("CiempiesPica"); //Y el ciempies intenta atacarle, pero el caminante se cubre y no le llega el Veneno				
		yield return new WaitForSeconds(0.7f); //tiempo que tarda el ciempies en retornar
		movimientoCaminante.enabled = true; //Mientras el ciempies vuelve el resto de moscas atacan
		movimientoCaminante.NextPoint();
		yield return new WaitForSeconds(0.4f);
		ciempiesScript.animator.Play("CiempiesQuieto");
		yield return new WaitForSeconds(0.3f);
		ciempiesScript.sprite.scale = Vector3.one;
		ciempiesScript.NextPoint();
		yield return new WaitWhile(() => movimientoCaminante.personaje.GetComponent<PersonajeNavegacionScript>().enabled);
		movimientoCaminante.enabled = false; //Cuando las moscas se detienen empieza la animación para el segundo ataque
		movimientoCaminante.personaje.GetComponent<PersonajeNavegacionScript>().pathFinding=true;
		if (invertir4)
		{
			Globals.FlipWanderer(true);
		}
		if (!string.IsNullOrEmpty(animSfx4))
		{
			SoundManager.PlayOneShot(animSfx4, true);
		}
		Globals.caminanteAnimator.Play(anim4);
		// Waits for the centipede to finish its return move before the venom strike.
		yield return new WaitWhile(() => ciempies.GetComponent<PersonajeNavegacionScript>().enabled); //Mientras el caminante levanta su brazo para cubrirse
		ciempiesScript.sprite.scale = Vector3.one;
		if (ciempiesScript.invertir)
		{
			ciempiesScript.sprite.scale = new Vector3(-1,1,1);
		}
		ciempiesScript.animator.Play("CiempiesPicaVeneno");
		SoundManager.PlayOneShot("event:/FX/Animales/CiempiesPica", true);						
		yield return new WaitForSeconds(1f); //El ciempies se abalanza sobre él y si le llega
		ciempiesScript.sprite.scale = Vector3.one;
		ciempiesScript.NextPoint();
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Dolor", true);
		if (invertir4)
		{
			Globals.FlipWanderer(false);
		}
		Globals.caminanteAnimator.Play("Look/Down/Front"); //Y mientras el ciempies se retira llega su final
		yield return new WaitForSeconds(1.5f);
		Globals.caminanteAnimator.Play("Death/Venom");
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/MuerteVeneno", true);
		yield return new WaitWhile(() => ciempies.GetComponent<PersonajeNavegacionScript>().enabled);
		ciempiesScript.sprite.scale = Vector3.one;
		if (ciempiesScript.desaparecer) //Si tiene la animación el ciempies también se va, cuando el caminante se cae al suelo sin vida
		{
			if (ciempiesScript.invertir)
			{
				ciempiesScript.sprite.scale = new Vector3(-1,1,1);
			}
			ciempiesScript.animator.Play("CiempiesDesaparece");
		}
				
		// The death scene is timed to one sprite frame name; if the animation changes and never
		// shows that frame, this wait never ends.
		yield return new WaitUntil(() => Globals.caminanteSprite.GetComponent<tk2dBaseSprite>().CurrentSprite.name.Equals("Albor_movimientos2/33"));
		yield return new WaitForSeconds(0.5f);
		ciempiesEscObj.SetVisibleOnScenery(false);
		ciempiesScript.sprite.scale = Vector3.one;
		// The death counts toward a profile achievement and is saved right away, before the menu
		// takes over.
		AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteSendaOscura");
		Settings.SaveGameStore();
		Globals.punteroScript.SetPuntero("Puntero");
		Globals.caminante.GetComponent<InterfacesCaminanteScript>().enabled = false;
		objScript.objetoEscenarioScript.doing=false;
		objScript.objetoEscenarioScript.ready=true;
		// Interaction stays locked here; control passes to the death menu and is not returned in
		// this coroutine.
		SoundManager.ModeMenu(true);
		Globals.menu.SetActive(true); //el jugador no puede moverse y escuchará el resto del juego. Este es el inicio de la escena de muerte
		Globals.menu.GetComponent<MenuScript>().Muerte("text:/T_INTRO3");
		
	}

	public void UsarObjeto()
	{
		// Any other offered object matches neither branch and does nothing, and this method does
		// not clear doing or ready in that case.
		if("MapaSubterraneo".Equals(ObjetosScript.usingObjectWith)) //si lo que se ofrece es un Mapa muestra las posibilidades
		{
			UsarMapa();
		}
		else if("PetardoFlamigero".Equals(ObjetosScript.usingObjectWith)) //sino usa el petardo, para espertar y atacar a las moscas
		{
			StartCoroutine(UsarPetardoSub());
		}
	}

	private IEnumerator UsarPetardoSub() //Cuando da el petardo al ciempies
	{
		// Calling it again after the animation turns the walker back toward the tunnel.
		Globals.SetIdleAuto(this.transform); //Al ciempies (dará la vuelta a la posición porque es el objeto)
		yield return new WaitForSeconds(0.3f);
		Globals.caminanteAnimator.Play("Giving");
		yield return new WaitForSeconds(0.5f);
		SoundManager.PlayOneShot("event:/FX/Objetos/PetardoUsar", true);
		// Restarting from frame 0 before showing it replays the explosion from the start on every
		// use.
		petardo.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
		petardo.SetActive(true);
		yield return new WaitForSeconds(0.7f);
		Globals.SetIdleAuto(this.transform);
		yield return new WaitForSeconds(0.9f);
		ojos.SetActive(false); //Ya el ciempies no está listo para atacar
		foreach(ObjetoScript c in insectos)
		{
			c.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
			c.GetComponent<PersonajeMovimientoScript>().enabled=false; //desvanece visibilidad y movimiento del resto
		}
		yield return new WaitForSeconds(0.6f);
		// Visibility is removed only after the 0.6 s fade-out, so the fade shows before the
		// insects are hidden.
		foreach(ObjetoScript c in insectos)
		{
			c.SetVisibleOnScenery(false);
		}
		yield return new WaitForSeconds(0.3f);
		petardo.SetActive(false);
		// The firecracker is used up; without it the tunnel can be cleared only once.
		Settings.inventoryObjects.Remove("PetardoFlamigero");
		// The status change makes the next Reset take the cleared branch: no eyes, hidden insects,
		// map only.
		Settings.sceneryObjects[objScript.objectName].SetStatus("VACIO", true, true); //Ya es posible pasar por la senda cuando el caminante regrese
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;	
		objScript.objetoEscenarioScript.SetUsableWithObject("MapaSubterraneo"); //En sucesivas visitas actualizará el uso para mostrar que ya solo es posible ofrecer el Mapa
		objScript.objetoEscenarioScript.doing=false;
		objScript.objetoEscenarioScript.ready=true;
	}
	
	public void UsarMapa() //mapa de destinos de las sendas del tunel
	{
		if(!Settings.sceneryObjects.ContainsKey(transportId)) //Si nunca lo has usado para ir a otra senda
		{
			Settings.sceneryObjects.Add(transportId, new ObjetoEstado("ON", true)); //no lo has usado nunca, guarda el registro
			Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().UpdateMap(); //con este registro se revela la imagen del mapa correspondiente
		}
		Globals.interfazTuneles.SetActive(true); //muestra mapa de túneles
		// Static origin for the tunnel map; must be set before AbrirInterfaz so the chosen route
		// starts from this tunnel.
		InterfazTunelesScript.tunel = this; //e indica esta senda como origen para controlar desde dónde empiezas el viaje
		Globals.interfazTuneles.GetComponent<InterfazTunelesScript>().AbrirInterfaz();
	}

	public void Viajar(string destino) //departe de la senda origen hacia una de destino
	{
		StartCoroutine(ViajarSub(destino));
	}

	private IEnumerator ViajarSub(string destino) //Empieza el viaje, más sencillo que el de las sendas del espejo
	{
		Globals.teletransporteEscenario = true; //pongo indicador de cambio de escena
		if (invertir1)
		{
			Globals.FlipWanderer(true);
		}
		if (!string.IsNullOrEmpty(animSfx1))
		{
			SoundManager.PlayOneShot(animSfx1, true);
		}
		Globals.caminanteAnimator.Play(anim1);
		yield return new WaitForSeconds(1f);
		if (invertir1)
		{
			Globals.FlipWanderer(false);
		}
		// The same fly approach as in MuerteSub, with pathFinding turned back on as soon as the
		// flies stop.
		movimientoCaminante.personaje.GetComponent<PersonajeNavegacionScript>().pathFinding=false;
		movimientoCaminante.Reset();
		movimientoCaminante.enabled = true;
		movimientoCaminante.NextPoint(); //las moscas se acercan al caminante
		yield return new WaitWhile(() => movimientoCaminante.personaje.GetComponent<PersonajeNavegacionScript>().enabled);
		movimientoCaminante.enabled = false;
		movimientoCaminante.personaje.GetComponent<PersonajeNavegacionScript>().pathFinding=true;
		if (invertir2)
		{
			Globals.FlipWanderer(true);
		}
		if (!string.IsNullOrEmpty(animSfx2))
		{
			SoundManager.PlayOneShot(animSfx2, true);
		}
		Globals.caminanteAnimator.Play(anim2);
		if(anim2.Equals("Sitting"))
		{
			yield return new WaitForSeconds(0.8f);
		}
		//transición de negro
		Globals.environmentSoundManager.StopAllAmbientEvents();
		Globals.environmentSoundManager.StopAllMusicEvents(); //no escucha los sonidos de ambiente del escenario actual
		Globals.filtroNegro.SetActive(true);
		Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		// The invertir2 flip is undone only under full black, so the turn is never seen.
		if (invertir2)
		{
			Globals.FlipWanderer(false); 
		}

		//Cuenta el progreso del logro al pasar por un túnel
		AchievementsManager.AddProgress("LOGRO_TUNELES", transportId);

		//Vacia los controles de Cursor y disparo(objeto clicado) del escenario actual
		EscenariosScript.dictionary[Settings.scenery].Reset();
		// The interface gets the destination name and this tunnel's transportId and passes control
		// to the destination tunnel, whose Llegar takes over.
		Globals.interfazTuneles.GetComponent<InterfazTunelesScript>().Llegar(destino, transportId); //el propio tunel destino realiza esta operación
		objScript.objetoEscenarioScript.doing=false;
		objScript.objetoEscenarioScript.ready=true;
	}

	public void Llegar()
	{
		StartCoroutine(LlegarSub());
	}

	private IEnumerator LlegarSub() //Al llegar al destino
	{
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Arrastrarse", true);
		if (invertir5)
		{
			Globals.FlipWanderer(true);
		}
		// The crawl plays under full black for 2 s before the fade clears, so the arrival is
		// already underway when the scene appears.
		Globals.caminanteAnimator.Play(anim5); //se hace presente entrando pataleando por el Tunel, para que se vea el paso del tiempo sin fundir por el medio
		yield return new WaitForSeconds(2f);
		Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true; //se desvanece transición negra y escucha todos sonidos
		yield return new WaitForSeconds(0.6f);
		Globals.filtroNegro.SetActive(false);
		Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);	
		Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);//sonidos de ambiente del escenario
		// Only one flip change is needed between anim5 and anim6: it is undone or applied only
		// when the two flags differ, and kept when both are set.
		if (invertir5 && !invertir6)
		{
			Globals.FlipWanderer(false);
		}
		if (invertir6 && !invertir5)
		{
			Globals.FlipWanderer(true);
		}
		if (!string.IsNullOrEmpty(animSfx6))
		{
			SoundManager.PlayOneShot(animSfx6, true);
		}
		Globals.caminanteAnimator.Play(anim6); //reposo con colocación del caminante
		yield return new WaitForSeconds(0.8f);
		if (invertir6)
		{
			Globals.FlipWanderer(false);
		}
		Settings.autosave = true;
		Globals.teletransporteEscenario = false; //Desactiva el indicador de cambio de escena y devuelve los controles
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;	
	}


	
}
