/*
 * Keeps two scenery animators in step with the in-game clock and runs a one-time scripted scene.
 * Update maps Settings.seconds inside the inicioJuego–finJuego window to a paused frame of
 * "Mecanismo_Reloj" and "Plataforma_Reloj". On the first frame outside the window it plays the end
 * animations and switches luz on a second later. FirstSequence runs only while "RelojMarana" has
 * status INICIO. Its coroutine then plays, in order: a camera move and effects on mecanismo, a
 * sonadorNino line, the dialogo1 rows spoken by three PersonajeScript, and a closing joint line.
 * After that it gives navigation and interaction back. The fields personaje, anim and talkIcon
 * hold the current speaker while that loop runs.
 */
using System.Collections;
using UnityEngine;

public class RelojMaranaScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica
{
	/// <summary>
	/// Each row is one line of speech. Column 0 is both the Settings.characters key and the speaker
	/// selector, column 1 the text id, column 2 the talking animation and column 3 the waiting
	/// animation played after the line. The seven rows play from top to bottom.
	/// </summary>
	private readonly string[,] dialogo1 = new string[,]
	{
		{
			"BisabuelaNina",
			"text:/DDORNMAR1",
			"BisabuelaPequeHabla",
			"BisabuelaPequeEspera"
		},
		{
			"BisabuelaVieja",
			"text:/DDORVMAR1",
			"BisabuelaViejaHabla",
			"BisabuelaViejaEspera"
		},
		{
			"BisabuelaJoven",
			"text:/DDORJMAR1",
			"BisabuelaJovenHabla",
			"BisabuelaJovenEspera"
		},
		{
			"BisabuelaVieja",
			"text:/DDORVMAR2",
			"BisabuelaViejaHabla",
			"BisabuelaViejaEspera"
		},
		{
			"BisabuelaNina",
			"text:/DDORNMAR2",
			"BisabuelaPequeHabla",
			"BisabuelaPequeEspera"
		},
		{
			"BisabuelaJoven",
			"text:/DDORJMAR2",
			"BisabuelaJovenHabla",
			"BisabuelaJovenEspera"
		},
		{
			"BisabuelaVieja",
			"text:/DDORVMAR3",
			"BisabuelaViejaHabla",
			"BisabuelaViejaEspera"
		}
	};

	public ObjetoScript mecanismo;

	public ObjetoScript plataforma;

	public GameObject luz;

	public GameObject sonadorNino;

	public Transform posicionSonadorNino;

	public ObjetoScript joven;

	public PersonajeScript bisabuelaNina;

	public PersonajeScript bisabuelaJoven;

	public PersonajeScript bisabuelaVieja;

	public tk2dSpriteAnimator ninaAnim;

	public tk2dSpriteAnimator jovenAnim;

	public tk2dSpriteAnimator viejaAnim;

	public GameObject ninaIcon;

	public GameObject jovenIcon;

	public GameObject viejaIcon;

	/// <summary>
	/// Current speaker, chosen per dialogo1 row in FirstSequenceSub. Each row's column 0 matches
	/// one of the three names, so a row never runs with the previous row's speaker.
	/// </summary>
	private PersonajeScript personaje;

	private tk2dSpriteAnimator anim;

	private GameObject talkIcon;

	private tk2dSpriteAnimator mecanismoAnim;

	private tk2dSpriteAnimator plataformaAnim;

	/// <summary>
	/// True while the clock is inside the window. It drops to false once on leaving, so the end
	/// animations and the light Invoke start once and not every frame. Reset sets it back to true,
	/// so the next frame outside the window replays them.
	/// </summary>
	private bool active;

	public void RegisterStatus()
	{
		if (!Settings.sceneryObjects.ContainsKey("RelojMarana"))
		{
			// Default entries are added only when absent, which keeps any stored status.
			Settings.sceneryObjects.Add("RelojMarana", new ObjetoEstado("INICIO", true));
		}
		if (!Settings.sceneryObjects.ContainsKey("Bisabuela"))
		{
			Settings.sceneryObjects.Add("Bisabuela", new ObjetoEstado("", true));
		}
	}

	public void Reset()
	{
		this.RegisterStatus();
		this.active = true;
	}

	private void Awake()
	{
		// Both scenery objects must carry a tk2dSpriteAnimator, because Update drives them every
		// frame.
		this.mecanismoAnim = this.mecanismo.objetoEscenario.GetComponent<tk2dSpriteAnimator>();
		this.plataformaAnim = this.plataforma.objetoEscenario.GetComponent<tk2dSpriteAnimator>();
	}

	private void Update()
	{
		// The window is half-open: seconds equal to the finJuego value already count as outside.
		if (Settings.seconds >= TimeScript.HourToGameSeconds(TimeScript.inicioJuego) && Settings.seconds < TimeScript.HourToGameSeconds(TimeScript.finJuego))
		{
			this.active = true;
			this.luz.SetActive(false);
			// The frame is floor(elapsed × 32 / divisor), where the divisor is duracionJuego ×
			// dayLength / 24. For example, with a divisor of 1000 and 500 elapsed seconds, the
			// mechanism shows frame floor(500 × 32 / 1000) = 16 and the platform frame floor(500 ×
			// 4 / 1000) = 2. PlayFromFrame followed by Pause shows one still frame per Update.
			this.mecanismoAnim.PlayFromFrame("Mecanismo_Reloj", Mathf.FloorToInt((Settings.seconds - TimeScript.HourToGameSeconds(TimeScript.inicioJuego)) * 32f / (TimeScript.duracionJuego * (TimeScript.dayLength / 24f))));
			this.mecanismoAnim.Pause();
			this.plataformaAnim.PlayFromFrame("Plataforma_Reloj", Mathf.FloorToInt((Settings.seconds - TimeScript.HourToGameSeconds(TimeScript.inicioJuego)) * 4f / (TimeScript.duracionJuego * (TimeScript.dayLength / 24f))));
			this.plataformaAnim.Pause();
			return;
		}
		if (this.active)
		{
			this.active = false;
			// ActivarLuzFinal is invoked by name, so renaming that method breaks this delay
			// silently.
			base.Invoke("ActivarLuzFinal", 1f);
			this.mecanismoAnim.Play("Mecanismo_RelojFin");
			this.mecanismoAnim.Resume();
			this.plataformaAnim.Play("Plataforma_RelojFin");
			this.plataformaAnim.Resume();
		}
	}

	private void ActivarLuzFinal()
	{
		this.luz.SetActive(true);
	}

	public void FirstSequence()
	{
		// The status changes to INICIADO before the coroutine starts, so a second call is ignored
		// even while the scene is still playing.
		if ("INICIO".Equals(Settings.sceneryObjects["RelojMarana"].Status))
		{
			Settings.sceneryObjects["RelojMarana"].SetStatus("INICIADO", true, true);
			Settings.sceneryObjects["Bisabuela"].SetStatus("DIALOGO2", true, true);
			base.StartCoroutine(this.FirstSequenceSub());
		}
	}

	private IEnumerator FirstSequenceSub()
	{
		Globals.SetIdleUp();
		Globals.interfazIdentificacion.SetActive(false);
		Globals.punteroScript.SetPuntero("Puntero-espera");
		// The camera move is given as an offset from the caminante's position to mecanismo's
		// navigation point.
		float xx = this.mecanismo.objetoEscenarioScript.navigationPoint.transform.position.x - Globals.caminante.transform.position.x;
		float yy = this.mecanismo.objetoEscenarioScript.navigationPoint.transform.position.y - Globals.caminante.transform.position.y;
		Globals.moveCamScript.Move(new Vector2(xx, yy), 1f);
		yield return new WaitWhile(() => Globals.moveCamScript.IsActive());
		this.mecanismo.objetoEscenarioScript.aura.SetActive(true);
		this.mecanismo.objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		SoundManager.PlayOneShot3D("event:/FX/Escenarios/Marana/RelojMaranaCampanada_3D", this.mecanismo.transform.position, this.mecanismo.GetComponent<SoundEvent3D>().soundOffsetY, true);
		this.mecanismo.objetoEscenarioScript.efectos.SetActive(true);
		this.mecanismo.objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EfectoTercerOido");
		yield return new WaitForSeconds(4f);
		this.mecanismo.objetoEscenarioScript.efectos.SetActive(false);
		this.mecanismo.objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		this.mecanismo.objetoEscenarioScript.aura.SetActive(false);
		// sonadorNino is moved to posicionSonadorNino only for this scene. Its old position is
		// restored after it fades out.
		Vector3 auxPos = this.sonadorNino.transform.position;
		this.sonadorNino.transform.position = this.posicionSonadorNino.position;
		this.sonadorNino.SetActive(true);
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", this.posicionSonadorNino.position, this.posicionSonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
		this.sonadorNino.GetComponent<FadeInScript>().enabled = true;
		PersonajeScript person = this.sonadorNino.GetComponent<PersonajeScript>();
		// textId must be set before Execute, which runs the dialogue. WaitWhile then blocks until
		// the dialogue interface closes.
		Settings.characters["SonadorNino"].textId = "text:/DSONNMAR2A";
		person.Execute();
		yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
		this.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", this.posicionSonadorNino.position, this.posicionSonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
		yield return new WaitForSeconds(1.1f);
		this.sonadorNino.SetActive(false);
		this.sonadorNino.transform.position = auxPos;
		xx = this.joven.objetoEscenarioScript.navigationPoint.transform.position.x - Globals.caminante.transform.position.x;
		yy = this.joven.objetoEscenarioScript.navigationPoint.transform.position.y - Globals.caminante.transform.position.y;
		Globals.moveCamScript.Move(new Vector2(xx, yy), 1f);
		yield return new WaitWhile(() => Globals.moveCamScript.IsActive());
		for (int i = 0; i < this.dialogo1.GetLength(0); i++)
		{
			if (this.dialogo1[i, 0].Equals("BisabuelaNina"))
			{
				this.personaje = this.bisabuelaNina;
				this.anim = this.ninaAnim;
				this.talkIcon = this.ninaIcon;
			}
			else if (this.dialogo1[i, 0].Equals("BisabuelaJoven"))
			{
				this.personaje = this.bisabuelaJoven;
				this.anim = this.jovenAnim;
				this.talkIcon = this.jovenIcon;
			}
			else if (this.dialogo1[i, 0].Equals("BisabuelaVieja"))
			{
				this.personaje = this.bisabuelaVieja;
				this.anim = this.viejaAnim;
				this.talkIcon = this.viejaIcon;
			}
			Settings.characters[this.dialogo1[i, 0]].textId = this.dialogo1[i, 1];
			this.anim.Play(this.dialogo1[i, 2]);
			this.talkIcon.SetActive(true);
			// The first argument is true only for row 0. Execute opens the dialogue, and the
			// WaitWhile below blocks until it closes.
			this.personaje.Execute(i == 0, false, false);
			yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
			this.anim.Play(this.dialogo1[i, 3]);
			this.talkIcon.SetActive(false);
			// On abort, every row from i onward, including the one just shown, goes to the
			// notebook, and the loop ends. For example, an abort at i = 2 adds rows 2 to 6, which
			// is five entries. The closing joint line still runs.
			if (InterfazDialogosScript.aborted)
			{
				for (int j = i; j < this.dialogo1.GetLength(0); j++)
				{
					this.AddDialogToNotebook(this.dialogo1[j, 1], this.dialogo1[j, 0]);
				}
				break;
			}
		}
		// In the closing line all three icons and talking animations are on, while bisabuelaNina
		// alone executes the text.
		Settings.characters["BisabuelaNina"].textId = "text:/DDORNMAR3";
		this.ninaIcon.SetActive(true);
		this.jovenIcon.SetActive(true);
		this.viejaIcon.SetActive(true);
		this.ninaAnim.Play("BisabuelaPequeHabla");
		this.jovenAnim.Play("BisabuelaJovenHabla");
		this.viejaAnim.Play("BisabuelaViejaHabla");
		this.bisabuelaNina.Execute(false, true, true);
		yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
		this.ninaAnim.Play("BisabuelaPequeEspera");
		this.jovenAnim.Play("BisabuelaJovenEspera");
		this.viejaAnim.Play("BisabuelaViejaEspera");
		this.ninaIcon.SetActive(false);
		this.jovenIcon.SetActive(false);
		this.viejaIcon.SetActive(false);
		Globals.moveCamScript.Move(new Vector2(0f, 0.25f), 1f);
		yield return new WaitWhile(() => Globals.moveCamScript.IsActive());
		// Only now, after the final camera move ends, does the walker get navigation and
		// interaction back.
		Globals.teletransporteEscenario = false;
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		yield break;
	}

	/// <summary>
	/// Looks up the text colour by character name, while the scenery object is always
	/// bisabuelaNina's. A name outside the three known ones adds nothing. For example,
	/// "BisabuelaJoven" uses bisabuelaJoven.textColor.
	/// </summary>
	private void AddDialogToNotebook(string textId, string character)
	{
		if (!(character == "BisabuelaNina"))
		{
			if (!(character == "BisabuelaJoven"))
			{
				if (!(character == "BisabuelaVieja"))
				{
					return;
				}
			}
			else
			{
				InterfazDialogosScript.AddDialogToNotebook(textId, this.bisabuelaNina.objetoEscenarioScript, this.bisabuelaJoven.textColor);
				return;
			}
		}
		else
		{
			InterfazDialogosScript.AddDialogToNotebook(textId, this.bisabuelaNina.objetoEscenarioScript, this.bisabuelaNina.textColor);
			return;
		}
		InterfazDialogosScript.AddDialogToNotebook(textId, this.bisabuelaNina.objetoEscenarioScript, this.bisabuelaVieja.textColor);
	}

	public bool IsEssenceActive()
	{
		// The essence is active exactly when the global mementoMori flag is set.
		return Settings.mementoMori;
	}
}
