/*
 * Handles Algaraza's dialogue. Talk, HablarAtrapado and HablarLiberado each set the character's
 * textId and start TalkSub. TalkSub pauses movement and picks an animation based on whether the
 * trap named by trampaId has status ACTIVADA. It then runs the dialogue, waits for the dialogue
 * interface to close, and restores state.
 */
using UnityEngine;
using System.Collections;

public class AlgarazaScript : MonoBehaviour
{
	public ObjetoScript algaraza;

	public PersonajeMovimientoScript movimiento;
	public PersonajeScript dialogo;

	public tk2dSprite sprite;
	public tk2dSpriteAnimator anim;

	public string trampaId;
	
	private readonly string[] dialogo1 = {"text:/DALGANY1A", "text:/DALGANY1B", "text:/DALGANY1C", "text:/DALGANY1D"};
	private readonly string[] dialogo3 = {"text:/DALGANY3A", "text:/DALGANY3B", "text:/DALGANY3C"};

	private int contDial1;
	private int contDial3;

	private PersonajeNavegacionScript nav;
	private SoundEventEmitter sound;

	void Awake()
	{
		nav = GetComponent<PersonajeNavegacionScript>();
		sound = GetComponent<SoundEventEmitter>();
	}

	void Update()
	{
		// Sound is on only while the trap is not ACTIVADA and navigation is not running.
		sound.enabled = !Settings.sceneryObjects[trampaId].Status.Equals("ACTIVADA") && !nav.enabled;
	}

	public void Talk() 
	{
		if (Settings.sceneryObjects[trampaId].Status.Equals("ACTIVADA")) 
		{
			Settings.characters["Algaraza"].textId = dialogo3[contDial3];
			// The counter is incremented and then wrapped, so the lines cycle A, B, C, A. With
			// contDial3 at 2 it becomes 3 % 3 = 0.
			contDial3 = ++contDial3 % dialogo3.Length;
		} 
		else 
		{
			Settings.characters["Algaraza"].textId = dialogo1[contDial1];
			contDial1 = ++contDial1 % dialogo1.Length;
		}

		StartCoroutine(TalkSub(true));
	}

	public void HablarAtrapado()
	{
		Settings.characters["Algaraza"].textId = "text:/DALGANY2";
		StartCoroutine(TalkSub(false));
	}

	public void HablarLiberado()
	{
		Settings.characters["Algaraza"].textId = "text:/DALGANY4";
		StartCoroutine(TalkSub(false));
	}
	
	private IEnumerator TalkSub(bool restoreInteraction) 
	{
		sprite.scale = Vector3.one;
		// Records whether movement was on, so it is re-enabled only if this coroutine turned it
		// off.
		bool restoreMov = false;

		if (movimiento.enabled)
		{
			movimiento.enabled = false;
			restoreMov = true;
		}
		
		if (Settings.sceneryObjects[trampaId].Status.Equals("ACTIVADA")) 
		{
			anim.Play("AlgarazaRedHabla");		
		} 
		else 
		{
			// Mirrors the sprite when Algaraza is to the right of the caminante. The scale goes
			// back to one after the dialogue.
			if (algaraza.transform.position.x - Globals.caminante.transform.position.x > 0f) 
			{
				sprite.scale = new Vector3(-1, 1, 1);
			}
			anim.Play("AlgarazaEsperaR");
		}
		
		Globals.SetIdleAuto(algaraza.objetoEscenario.transform);
		dialogo.Execute();
		yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
		
		if (Settings.sceneryObjects[trampaId].Status.Equals("ACTIVADA")) 
		{
			anim.Play("AlgarazaRedHablaFin");
			yield return new WaitForSeconds(0.3f);
			anim.Play("AlgarazaRedEspera");
		}
		sprite.scale = Vector3.one;

		if (restoreMov)
		{
			movimiento.enabled = true;
		}

		// Only Talk passes true, so only Talk hands navigation and interaction back after its
		// dialogue.
		if (restoreInteraction) 
		{				
			NavegacionScript.navigation = true;
			InterfacesCaminanteScript.interactionLock = false;
			algaraza.objetoEscenarioScript.doing = false;
			algaraza.objetoEscenarioScript.ready = true;
		}
	}
}
