using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Para las sendas del Espejo, esta script se encarga de mostrar mensajes en los tormentos antes de usar el mapa
//También del mapa y el viaje del caminante entre ellas
public class SendaEspejoScript : MonoBehaviour, IObjetoDinamico
{
	/// <summary>
	/// The ObjetoScript whose objectName keys this senda's status entry in Settings.sceneryObjects;
	/// for a lago destination, Reset and Llegar read or set "USADO" on that entry.
	/// </summary>
	public ObjetoScript espejo; //objeto que conecta con esta senda, controla su estado
	//Solo para el tormento
	public GameObject silueta; //objeto que representa la gente que necesitas ayudar
	public GameObject mensaje; //objeto con el mensaje que hace ruido

	public GameObject reflejoCaminante; //objeto que surge durante el viaje en el que se refleja el caminante
	public SendaEspejoScript destinoDirecto; //Si el destino es directo enlaza con otra senda, como cuando termina un recorrido, sino lo manda al mapa del espejo
	public string transportId; //Identificador único que se usa para el staus de esta senda y conbtrolar progreso de logros
	//Animaciones usadas durante el viaje
	public string animReflejo;
	public bool reverse;
	public float alturaLevitacion;
	public int sortingOrder;
	public bool lago; //true si es destino del mapa del espejo

	//REGISTRO DE STATUS
	public void RegisterStatus()
	{
		//Guarda registro del Objeto por primera vez si no existe, si lo usa alguna vez ya contará
		if (!Settings.sceneryObjects.ContainsKey(espejo.objectName))
		{
			// First registration starts with status NONE, so a lago destination stays unlit until
			// Llegar records it as "USADO".
			Settings.sceneryObjects.Add(espejo.objectName, new ObjetoEstado(PlayerStatusId.NONE, espejo.ignoreMementoMori));
		}
	}

	//RESET ESTADO
	public void Reset()
	{
		// Both registrations run before the status lookup below, so the dictionary indexer always
		// finds the key on a fresh save.
		RegisterStatus();
		espejo.RegisterStatus();
		if(lago) //Si es destino del mapa recupera su estado
		{
			// Only the "USADO" status counts as used; any other status, including the initial
			// NONE, takes the dimmed branch.
			if("USADO".Equals(Settings.sceneryObjects[espejo.objectName].Status))
			{
				espejo.objetoEscenarioScript.AddAction("usar");
				espejo.objetoEscenario.GetComponent<FadeBetweenColors>().enabled = true;
				espejo.GetComponent<SoundEventEmitter>().enabled=true;
			}
			else
			{
				espejo.objetoEscenarioScript.RemoveAction("usar");
				espejo.objetoEscenario.GetComponent<FadeBetweenColors>().enabled = false;
				espejo.GetComponent<SoundEventEmitter>().enabled=false;
				// The grey tint keeps the sprite's current alpha, so a fade in progress is not cut
				// short.
				espejo.objetoEscenario.GetComponent<tk2dSprite>().color = new Color(216f/255f,216f/255f,216f/255f,espejo.objetoEscenario.GetComponent<tk2dSprite>().color.a);  
			}
		}
	}
	
	public void Execute() //objeto interactuado, controlado por la senda del espejo
	{
		// Holding the EspejoFractal overrides everything else: the map opens even where a direct
		// destination is set.
		if(Settings.inventoryObjects.Contains("EspejoFractal")) //Usa mapa o dan la bienvenida en base al logro
		{
			UsarMapa();
		}
		else
		{
			if (destinoDirecto != null) //si directo a la otra senda del recorrido habla sin necesidad de usar nada
			{				
				StartCoroutine(ViajarSub(destinoDirecto));
			}
			else //o muestra mensaje
			{
				StartCoroutine(MostrarMensajeSub());
			}
		}
	}

	private IEnumerator MostrarMensajeSub()
	{
		//Muestra mensaje por el que no puedes pasar del tormento de turno
		Globals.SetIdleUp();
		yield return new WaitForSeconds(1f);
		// The spirit sound is placed at the silhouette, raised by its own SoundEvent3D offset so
		// it comes from the figure and not its feet.
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", silueta.transform.position, silueta.GetComponent<SoundEvent3D>().soundOffsetY, true);
		silueta.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(2f);
		SoundManager.PlayOneShot("event:/FX/Escenarios/Antano/Baho", true);
		mensaje.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(2f);
		// Interaction is not unlocked here; the lock stays on until OcultarMensaje runs, which
		// also clears doing and sets ready.
		espejo.objetoEscenario.GetComponent<ObjetoObservarTextoScript>().Execute(); //para observar el mensaje de nuevo

	}
	//Se encarga de ocultar el mensaje si el jugador continúa interactuando con el Escenario
	public void OcultarMensaje()
	{
		StartCoroutine(OcultarMensajeSub());
	}

	private IEnumerator OcultarMensajeSub()
	{
		yield return new WaitForSeconds(1f);
		mensaje.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(2f);
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", silueta.transform.position, silueta.GetComponent<SoundEvent3D>().soundOffsetY, true);
		silueta.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(1f);	
		// Unlocking comes last, after both fades have finished, so the player cannot interact
		// while the message is still fading.
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;	
		espejo.objetoEscenarioScript.doing=false;
		espejo.objetoEscenarioScript.ready=true;
	}

	public void UsarMapa() //mapa de destinos de las sendas del espejo
	{
		// The transportId entry marks that the map was opened from this senda; it is added only
		// once, so UpdateMap runs only the first time.
		if(!Settings.sceneryObjects.ContainsKey(transportId)) //Si nunca lo has usado para ir a otra senda
		{
			Settings.sceneryObjects.Add(transportId, new ObjetoEstado("ON", true)); //no lo has usado nunca, guarda el registro
			Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().UpdateMap(); //con este registro se revela la imagen del mapa correspondiente
		}
		Globals.interfazEspejos.SetActive(true); //muestra mapa
		// Static origin: the map interface later calls Viajar on this instance, so it must be set
		// before AbrirInterfaz.
		InterfazEspejosScript.espejoOrigen = this; //e indica esta senda como origen para controlar desde dónde empiezas el viaje
		Globals.interfazEspejos.GetComponent<InterfazEspejosScript>().AbrirInterfaz();
	}

	public void Viajar(SendaEspejoScript destino)//departe de la senda origen hacia una de destino
	{
		StartCoroutine(ViajarSub(destino));
	}

	private IEnumerator ViajarSub(SendaEspejoScript destino) //Empieza el periodo de Viaje
	{
		Globals.teletransporteEscenario = true; //Activa el indicador de transición entre escenas	
		//El viaje comienza igual para el destino directo que para el mapa del espejo, Se guía al caminante hasta su reflejo
		Globals.SetIdleAuto(reflejoCaminante.transform.position - new Vector3 (0,0.14f,0)); 
		yield return new WaitForSeconds(0.5f);
		SoundManager.StartEvent(Globals.caminanteScript.levitacion, SoundManager.SoundEvent.MODE.FADE); //El caminante empieza a levitar
		Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = sortingOrder; //Se coloca la imagen donde debe estar
		if (reverse)
		{
			Globals.FlipWanderer(true);
		}
		Globals.caminanteAnimator.Play(animReflejo); //y se pone la animación correspondiente
		MovingScript script = Globals.caminante.GetComponent<MovingScript>();
		// Rise time scales with height at four seconds per unit, e.g. alturaLevitacion 0.5 gives a
		// 2 s rise; the wait below matches it so the mover is turned off only when it arrives.
		script.duration = alturaLevitacion*4;
		script.from = Globals.caminante.transform.localPosition;
		script.to = script.from + new Vector2(0,alturaLevitacion);
		script.enabled = true; //Con esta operación el cuerpo del personaje flota hacia arriba
		yield return new WaitForSeconds(alturaLevitacion * 4);
		script.enabled = false;
		yield return new WaitForSeconds(1f);
		reflejoCaminante.SetActive(true); //surge el reflejo del personaje, que aún está en la escena anterior
		reflejoCaminante.GetComponent<FadeInScript>().enabled = true; //Se hace aparecer con fusto
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", reflejoCaminante.transform.position, 0f, true);
		yield return new WaitForSeconds(1.5f);
		Globals.caminanteSprite.GetComponent<FadeOutScript>().enabled = true; //Se hace desaparecer su copia con fundido
		Globals.caminanteScript.caminanteReflejo.GetComponent<FadeOutScript>().enabled = true; //el reflejo también se difumina
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminante.transform.position, 0f, true);
		yield return new WaitForSeconds(1f);
		Globals.environmentSoundManager.StopAllAmbientEvents();
		Globals.environmentSoundManager.StopAllMusicEvents();  //Se elimina sonidos de ambiente

		Globals.filtroNegro.SetActive(true);	
		Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true; //Pasa a negro
		// The 0.6 s wait matches the black fade, so everything after it happens off screen.
		yield return new WaitForSeconds(0.6f);

		reflejoCaminante.GetComponent<FadeOutScript>().SetInmediate(); //Al desaparecer el fondo del personaje deja de verse el del reflejo que está debajo
		reflejoCaminante.SetActive(false);
		// Progress is counted on departure, keyed by this origin's transportId, and not by the
		// destination.
		AchievementsManager.AddProgress("LOGRO_ESPEJOS", transportId);
		// The current scenery is reset before Llegar changes Settings.scenery; in the other order
		// the destination scenery would be reset instead.
		EscenariosScript.dictionary[Settings.scenery].Reset(); //Resetea la carga del escenario
		destino.Llegar(); //se manda al llegar a la senda destino
		// The origin's doing and ready flags are cleared here, while the destination's LlegarSub
		// is still running, so input stays locked only through interactionLock and navigation.
		espejo.objetoEscenarioScript.doing=false;
		espejo.objetoEscenarioScript.ready=true;
	}

	public void Llegar()//La senda destino es el que realiza esta operación al terminar el viaje
	{
		// The walker is placed alturaLevitacion above the navigation point so that the descent in
		// LlegarSub ends exactly on it.
		Globals.caminante.transform.position = Globals.Vector3To2D(espejo.objetoEscenarioScript.navigationPoint.transform.position) + new Vector3(0,alturaLevitacion,0); 
		//el caminante se enlaza con el "aire" sobre su senda (su reflejo se queda en la superficie, es de donde empezó a despegar)
		Settings.scenery = espejo.escenario; //Para Resetear el mapa pone de destino el de la senda correspondiente
		EscenariosScript.dictionary[Settings.scenery].Init();
		if (lago) //si es destino del mapa registra que se ha usado como destino
		{
			// Assumes the entry exists; it is created by RegisterStatus through Reset.
			Settings.sceneryObjects[espejo.objectName].SetStatus("USADO", true, true); //El registro ya se ha hecho en Execute, cambia el estado al usar el Objeto
			espejo.objetoEscenarioScript.AddAction("usar");
			espejo.objetoEscenario.GetComponent<FadeBetweenColors>().enabled = true;
			espejo.GetComponent<SoundEventEmitter>().enabled=true;
		}
		StartCoroutine(LlegarSub());
	}

	private IEnumerator LlegarSub()
	{
		yield return new WaitForSeconds(1f);
		// This uses the destination's own sortingOrder, reverse and animReflejo, which may differ
		// from the origin's.
		Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = sortingOrder; //Se coloca el caminante a la altura que toca antes de que baje
		if (reverse)
		{
			Globals.FlipWanderer(true);
		}
		Globals.caminanteAnimator.Play(animReflejo); //empieza la animación que mantenía el caminante reflejado durante su viaje
		reflejoCaminante.SetActive(true);
		reflejoCaminante.GetComponent<FadeInScript>().SetInmediate(); //aparece su fantasma, que se va a quedar donde ha llegado ya que es el cuerpo real
		Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true; //El fundido de negro despeja
		yield return new WaitForSeconds(0.6f);
		Globals.filtroNegro.SetActive(false);
		Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);	
		Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica); //de nuevo sonidos y musica del escenario cargado
		yield return new WaitForSeconds(1f);
		Globals.caminanteSprite.GetComponent<FadeInScript>().enabled = true; //Aparece el caminante de nuevo
		Globals.caminanteScript.caminanteReflejo.GetComponent<FadeInScript>().enabled = true;
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminante.transform.position, 0f, true);
		yield return new WaitForSeconds(1.5f);
		reflejoCaminante.GetComponent<FadeOutScript>().enabled = true; //y desaparece su duplicado reflejado, que seguía en la animación de levitar
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", reflejoCaminante.transform.position, 0f, true);
		yield return new WaitForSeconds(1.5f);
		reflejoCaminante.SetActive(false);
		MovingScript script = Globals.caminante.GetComponent<MovingScript>();
		script.duration = alturaLevitacion*4;
		script.from = Globals.caminante.transform.localPosition;
		script.to = script.from + new Vector2(0,-alturaLevitacion);
		script.enabled = true; //Caminante flota hacia abajo
		yield return new WaitForSeconds(alturaLevitacion * 4);
		script.enabled = false;
		SoundManager.StopEvent(Globals.caminanteScript.levitacion, SoundManager.SoundEvent.MODE.FADE);
		// Sorting goes back to 0 only after the descent, so the walker keeps the travel layering
		// until then.
		Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = 0;
		//Se vuelve a colocar el personaje delante o detrás de la escena
		Globals.SetIdleAuto(reflejoCaminante.transform.position - new Vector3 (0,0.14f,0));
		yield return new WaitForSeconds(0.5f);
		// Autosave is requested only once the walker is standing in the new scenery.
		Settings.autosave = true;
		Globals.teletransporteEscenario = false; //Desactiva el indicador y se devuelve el control
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;	
	}
}
