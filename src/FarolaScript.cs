/*
 * Drives a scenery object through the statuses INCOMPLETO, APAGADA, COMBINADO_CON_ISEMILLA and
 * ENCENDIDA, stored in Settings.sceneryObjects under nombreFarola. Reset registers that state and
 * rebuilds the sprite, the light objects, the polillas and the "usar" action from it. It then
 * restarts the looping 3D sounds through OnEnable. UsarSemilla runs a timed coroutine that uses up
 * "SemillaLuz" and sets COMBINADO_CON_ISEMILLA. Encender sets ENCENDIDA, fades out the olvidados
 * and deactivates the ensuenos. Awake creates the two sound events that OnEnable, Reset and
 * StopEvents later start or stop.
 */
using UnityEngine;

public class FarolaScript : SoundEvent3D, IObjetoDinamico, IEventoSonido
{
	// Functionality attribute:
	//  APAGADA
	//  COMBINADO_CON_ISEMILLA
	//  ENCENDIDA
	//  INCOMPLETO
	[Header("Script config")]
	public ObjetoScript farola;
	public string nombreFarola;
	public tk2dSprite spriteFarola;
	public tk2dSpriteAnimator animSemilla;
	public GameObject semillaLuz;
	public GameObject luzDebil;
	public GameObject luzBaliza;
	public LumenicoScript lumenico;
	public OlvidadoScript[] olvidados;
	public EnsuenosScript[] ensuenos;
	public GameObject polillas1;
	public GameObject polillas2;
	private tk2dSprite spritePolillasChispazo;
	private SoundManager.SoundEvent sonidoLuzTenue;
	private SoundManager.SoundEvent sonidoLuzIntensa;
	/// <summary>
	/// A latch so the death one-shot plays once for each time polillas2 sits on sprite
	/// "Polillas/17". It clears as soon as the sprite moves to another frame.
	/// </summary>
	private bool playingPolillaMuere;

	/// <summary>
	/// Entries are added only when missing, so a stored status is kept, and a null status is stored
	/// as "". Reset, Update and OnEnable all index nombreFarola directly, so this must have run
	/// first.
	/// </summary>
	public void RegisterStatus()
	{
		if (!Settings.sceneryObjects.ContainsKey(this.nombreFarola))
		{
			Settings.sceneryObjects.Add(this.nombreFarola, new ObjetoEstado(this.farola.status ?? "", true));
		}
		foreach (OlvidadoScript olvidadoScript in this.olvidados)
		{
			if (!Settings.sceneryObjects.ContainsKey(olvidadoScript.olvidado.objectName))
			{
				Settings.sceneryObjects.Add(olvidadoScript.olvidado.objectName, new ObjetoEstado(olvidadoScript.olvidado.status ?? "", true));
			}
		}
	}

	public void Reset()
	{
		this.RegisterStatus();
		// Everything returns to the base state first, so each status branch only turns on what it
		// needs. A status matching no branch keeps this base state.
		this.farola.objetoEscenarioScript.SetUsableWithObject(null);
		this.luzDebil.SetActive(false);
		this.luzBaliza.SetActive(false);
		this.polillas1.SetActive(false);
		this.polillas2.SetActive(false);
		this.spriteFarola.SetSprite("FarolaMaranaApagada(7aMAR)");
		this.StopEvents();
		if ("INCOMPLETO".Equals(Settings.sceneryObjects[this.nombreFarola].Status))
		{
			this.spriteFarola.SetSprite("FarolaMaranaSinFarol(7bMAR)");
			this.farola.objetoEscenarioScript.AddAction("usar");
		}
		else if ("APAGADA".Equals(Settings.sceneryObjects[this.nombreFarola].Status))
		{
			this.farola.objetoEscenarioScript.SetUsableWithObject("SemillaLuz");
			this.farola.objetoEscenarioScript.AddAction("usar");
		}
		else if ("COMBINADO_CON_ISEMILLA".Equals(Settings.sceneryObjects[this.nombreFarola].Status))
		{
			this.luzDebil.SetActive(true);
			this.farola.objetoEscenarioScript.RemoveAction("usar");
		}
		else if ("ENCENDIDA".Equals(Settings.sceneryObjects[this.nombreFarola].Status))
		{
			this.luzBaliza.SetActive(true);
			this.polillas1.SetActive(true);
			this.polillas2.SetActive(true);
			this.spriteFarola.SetSprite("FarolaMaranaEncendida(7a-7b)");
			this.farola.objetoEscenarioScript.RemoveAction("usar");
		}
		// Unity only calls OnEnable on activation, so an already active object restarts its sounds
		// here. StopEvents above stops the old instances first.
		if (base.gameObject.activeSelf)
		{
			this.OnEnable();
		}
	}

	private void OnEnable()
	{
		// COMBINADO_CON_ISEMILLA starts only the soft loop, ENCENDIDA starts both loops, and any
		// other status starts none.
		if ("COMBINADO_CON_ISEMILLA".Equals(Settings.sceneryObjects[this.nombreFarola].Status))
		{
			SoundManager.StartEvent(this.sonidoLuzTenue, SoundManager.SoundEvent.MODE.FADE);
			return;
		}
		if ("ENCENDIDA".Equals(Settings.sceneryObjects[this.nombreFarola].Status))
		{
			SoundManager.StartEvent(this.sonidoLuzTenue, SoundManager.SoundEvent.MODE.FADE);
			SoundManager.StartEvent(this.sonidoLuzIntensa, SoundManager.SoundEvent.MODE.IMMEDIATE);
		}
	}

	private void OnDisable()
	{
		this.StopEvents();
	}

	private void Awake()
	{
		// polillas2 must carry a tk2dSprite, because Update reads its current sprite name every
		// frame while the status is ENCENDIDA.
		this.spritePolillasChispazo = this.polillas2.GetComponent<tk2dSprite>();
		this.sonidoLuzTenue = new SoundManager.SoundEvent("Marana", "event:/FX/Escenarios/Marana/FarolaMarana/FarolaEncendida_3D", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
		// The 3D position is taken once from farola here, so moving farola later does not move
		// these sounds.
		SoundManager.Set3DAttributes(this.sonidoLuzTenue, this.farola.transform.position, this.soundOffsetY);
		this.sonidoLuzIntensa = new SoundManager.SoundEvent("Marana", "event:/FX/Escenarios/Marana/FarolaMarana/Baliza_3D", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
		SoundManager.Set3DAttributes(this.sonidoLuzIntensa, this.farola.transform.position, this.soundOffsetY);
	}

	private void Update()
	{
		if ("ENCENDIDA".Equals(Settings.sceneryObjects[this.nombreFarola].Status))
		{
			if (this.spritePolillasChispazo.CurrentSprite.name.Equals("Polillas/17"))
			{
				if (!this.playingPolillaMuere)
				{
					this.playingPolillaMuere = true;
					SoundManager.PlayOneShot3D("event:/FX/Escenarios/Marana/Polilla/PolillaMuere_3D", this.farola.transform.position, this.soundOffsetY, true);
					return;
				}
			}
			else
			{
				this.playingPolillaMuere = false;
			}
		}
	}

	public void UsarSemilla()
	{
		base.StartCoroutine(this.UsarSemillaSub());
	}

	/// <summary>
	/// The waits add up to 0.3 + 0.6 + 0.8 + 0.8 = 2.5 seconds. The inventory and status changes
	/// happen only at the end. If the coroutine stops early, for example because the GameObject is
	/// deactivated, the seed stays and the status is unchanged.
	/// </summary>
	private System.Collections.IEnumerator UsarSemillaSub()
	{
		Globals.SetIdle();
        yield return new WaitForSeconds(0.3f);
		// A negative difference means farola lies at a smaller x than the caminante, and only then
		// is FlipWanderer(true) called.
		if (this.farola.transform.position.x - Globals.caminante.transform.position.x < 0f)
		{
			Globals.FlipWanderer(true);
		}
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/RightR");
        this.animSemilla.SetFrame(0);
		this.semillaLuz.SetActive(true);
		yield return new WaitForSeconds(0.6f);
		SoundManager.PlayOneShot("event:/FX/Objetos/SemillaLuz", true);
		this.animSemilla.Play();
		yield return new WaitForSeconds(0.8f);
		SoundManager.StartEvent(this.sonidoLuzTenue, SoundManager.SoundEvent.MODE.FADE);
		this.luzDebil.SetActive(true);
		yield return new WaitForSeconds(0.8f);
		this.semillaLuz.SetActive(false);
		foreach (OlvidadoScript olvidadoScript in this.olvidados)
		{
			olvidadoScript.MakeAsustado();
		}
		SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
		Settings.inventoryObjects.Remove("SemillaLuz");
		Settings.sceneryObjects[this.nombreFarola].SetStatus("COMBINADO_CON_ISEMILLA", true, true);
		this.farola.objetoEscenarioScript.SetUsableWithObject(null);
		// Both keys are read by literal name, so both objects must be registered. When both hold
		// COMBINADO_CON_ISEMILLA, lumenico.DialogoRecuperado takes over, and this branch does not
		// restore navigation or the interaction lock.
		if ("COMBINADO_CON_ISEMILLA".Equals(Settings.sceneryObjects["FarolaMaranaIzquierda"].Status) && "COMBINADO_CON_ISEMILLA".Equals(Settings.sceneryObjects["FarolaMaranaDerecha"].Status))
		{
			this.lumenico.DialogoRecuperado();
			this.farola.objetoEscenarioScript.doing = false;
			this.farola.objetoEscenarioScript.ready = true;
		}
		else
		{
			Globals.SetIdle();
			NavegacionScript.navigation = true;
			InterfacesCaminanteScript.interactionLock = false;
			this.farola.objetoEscenarioScript.doing = false;
			this.farola.objetoEscenarioScript.ready = true;
		}
		yield break;
	}

	/// <summary>
	/// The current status is not checked: calling this method always applies the ENCENDIDA visuals,
	/// sound and status.
	/// </summary>
	public void Encender()
	{
		SoundManager.StartEvent(this.sonidoLuzIntensa, SoundManager.SoundEvent.MODE.IMMEDIATE);
		SoundManager.PlayOneShot("event:/FX/Escenarios/Marana/FarolaMarana/Baliza", true);
		this.farola.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("FarolaMaranaEncendida(7a-7b)");
		this.farola.objetoEscenarioScript.RemoveAction("usar");
		this.farola.GetComponent<FarolaScript>().luzDebil.SetActive(false);
		this.farola.GetComponent<FarolaScript>().luzBaliza.SetActive(true);
		this.polillas1.SetActive(true);
		this.polillas2.SetActive(true);
		Settings.sceneryObjects[this.nombreFarola].SetStatus("ENCENDIDA", true, true);
		foreach (OlvidadoScript olvidado in this.olvidados)
		{
			// One coroutine starts per olvidado, so all of them fade at the same time.
			base.StartCoroutine(this.EliminarOlvidado(olvidado.olvidado));
		}
		foreach (EnsuenosScript ensuenosScript in this.ensuenos)
		{
			ensuenosScript.Desactivar();
		}
	}

	/// <summary>
	/// ELIMINADO is stored first, before any wait, so the status holds even if the fade is cut
	/// short. The object's key must exist, which RegisterStatus ensures for entries in olvidados.
	/// The object is hidden 0.6 seconds after its FadeOutScript is enabled.
	/// </summary>
	private System.Collections.IEnumerator EliminarOlvidado(ObjetoScript olvidado)
	{
		Settings.sceneryObjects[olvidado.objectName].SetStatus("ELIMINADO", true, true);
		olvidado.objetoMeditacionScript.SetTipoEsencia("abierta");
		if (olvidado.GetComponent<OlvidadoScript>().sonido != null)
		{
			olvidado.GetComponent<OlvidadoScript>().sonido.SetActive(false);
		}
		olvidado.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		olvidado.SetInteractiveAndVisibleOnScenery(false);
		yield break;
	}

	/// <summary>
	/// The null checks cover calls made before Awake has created the events.
	/// </summary>
	private void StopEvents()
	{
		if (this.sonidoLuzTenue != null)
		{
			SoundManager.StopEvent(this.sonidoLuzTenue, SoundManager.SoundEvent.MODE.FADE);
		}
		if (this.sonidoLuzIntensa != null)
		{
			SoundManager.StopEvent(this.sonidoLuzIntensa, SoundManager.SoundEvent.MODE.FADE);
		}
	}

	/// <summary>
	/// Lists the three 3D event paths this component starts or plays.
	/// </summary>
	public override string[] GetEventosSonido()
	{
		return new string[]
		{
			"event:/FX/Escenarios/Marana/FarolaMarana/FarolaEncendida_3D",
			"event:/FX/Escenarios/Marana/FarolaMarana/Baliza_3D",
			"event:/FX/Escenarios/Marana/Polilla/PolillaMuere_3D"
		};
	}
}
