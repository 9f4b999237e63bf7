/*
 * Holds the game's shared static state: scene object references, most assigned by GameInit, the
 * localized text tables and stat tallies built while texts load, and the essence crafting recipes.
 * Init must run after those references and texts are in place, because it resolves walker and
 * camera components from them and sums the stat lists. The idle helpers pick the walker's standing
 * clip from facing, astral plane and wind state. The text helpers fetch a language's rows,
 * substitute controller keys, wrap lines and choose which object description applies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using tk2dRuntime;
using tk2dRuntime.TileMap;
using UnityEngine;

public class Globals
{
	public static Camera cam;
	public static EnvironmentSoundManager environmentSoundManager;

	public static GameObject caminante;
	
	public static CaminanteScript caminanteScript;
	public static GameObject caminanteSprite;
	public static tk2dSpriteAnimator caminanteAnimator;
	public static CaminantePasosScript caminantePasos;
	public static GameObject caminantePreview;

	public static GameObject puntero;
	public static PunteroScript punteroScript;
	public static GameObject barraOpciones;
	public static GameObject interfazMeditacion;
	public static GameObject inventarioEsencias;
	public static GameObject inventarioObjetos;
	public static GameObject interfazDescripciones;
	public static GameObject textoDescripcionInv;
	public static GameObject interfazIdentificacion;
	public static GameObject textoIdentificacion;
	public static GameObject interfazTextos;

	public static GameObject interfazDialogos;
	public static InterfazNotificacionesScript interfazNotificaciones;
	public static InterfazCuadroTextoScript interfazCuadroTexto;

	public static GameObject interfazArcon;
	public static GameObject interfazTransportes;
	public static GameObject interfazTuneles;
	public static GameObject interfazEspejos;
	public static GameObject interfazMonolito;
	
	public static GameObject interfazTextosLogros;
	public static InterfazNotificacionLogroScript interfazNotificacionLogro;
	public static GameObject iconoGuardado;

	public static GameObject menuAcciones;
	public static Dictionary<string, ObjetoAccionScript> acciones;

	public static GameObject filtroNegro;

	public static GameObject fondos;
	public static GameObject filtros;
	public static GameObject escenarios;
	public static GameObject objetos;
	public static GameObject menu;

	public static GameObject pointPrefab;


	//Escenario activo actual
	public static NavegacionScript navegacionEscenarioActivo;
	
	//Booleano que indica que está haciendo una transición de escenario
	public static bool transicionEscenario;
	//Mientras la estamos haciendo
	public static bool teletransporteEscenario;
	public static string escenarioInicial;

	public static ZoomScript zoomScript;
	public static MoveCameraScript moveCamScript;
	
	public static TimeScript timeScript;
	
	public static bool newGame;
	public static bool gameStarted;

	public static bool mouseOverObject;
	public static bool mouseExitObject;
	public static bool abortAction;

	/// <summary>
	/// Absolute path of the gamedata folder under the working directory, set by Init with a
	/// trailing slash.
	/// </summary>
	public static string datapath;


	public static int essencePage = 0;

	public static List<Formula> formulas;

	/// <summary>
	/// Maps each crafted item name to the essence names in its recipe; Init builds it from
	/// formulas.
	/// </summary>
	public static Dictionary<string, string[]> forjables;

	public static int inventoryMax = 8;

	/// <summary>
	/// Localized text table: id, then language code, then rows of [text, rules] as built by
	/// GameInit.LoadTexts.
	/// </summary>
	public static Dictionary<string, Dictionary<string, string[,]>> texts = new Dictionary<string, Dictionary<string, string[,]>>();
	/// <summary>
	/// Stat ids grouped by category and then by scenery. The three categories exist from the start
	/// so LoadTexts can index them directly.
	/// </summary>
	public static Dictionary<string, Dictionary<string, List<string>>> stats = new Dictionary<string, Dictionary<string, List<string>>>{
		{"text", new Dictionary<string, List<string>>()},
		{"dialog", new Dictionary<string, List<string>>()},
		{"achievement", new Dictionary<string, List<string>>()}
	};
	public static Dictionary<string, string> statIds = new Dictionary<string, string>
	{
		{ "ESCENARIO_BAZAR", "burgo_bazar" },
		{ "ESCENARIO_BIBLIOTECA", "palacio_princesa" },
		{ "ESCENARIO_BURGO", "burgo_habitada" },
		{ "ESCENARIO_CAMARA_DADIVAS", "camara_dadivas" },
		{ "ESCENARIO_CARROMATO", "carromato" },
		{ "ESCENARIO_CUPULA", "cupula_antano" },
		{ "ESCENARIO_FARO", "faro_rocosa" },
		{ "ESCENARIO_FRONDA", "fronda" },
		{ "ESCENARIO_GNODROMO", "gnodromo" },
		{ "ESCENARIO_GUARIDA_MIEDO", "guarida_miedo" },
		{ "ESCENARIO_INCURIA", "incuria" },
		{ "ESCENARIO_JARDINES", "jardines_antano" },
		{ "ESCENARIO_LABERINTO", "laberinto_nevada" },
		{ "ESCENARIO_LAGO_ESPEJADO", "lago_espejado" },
		{ "ESCENARIO_LLANURA", "llanura_antano" },
		{ "ESCENARIO_MARANA", "marana" },
		{ "ESCENARIO_MINARETE", "escenarios_demiurgos" },
		{ "ESCENARIO_ANFITEATRO", "burgo_anfiteatro" },
		{ "ESCENARIO_MIRADOR", "mirador_antano" },
		{ "ESCENARIO_OBSERVATORIO", "observatorio_rocosa" },
		{ "ESCENARIO_PALACIO", "palacio_antano" },
		{ "ESCENARIO_PALACIO_JUSTICIA", "burgo_tribunal" },
		{ "ESCENARIO_PALPITO", "palpito" },
		{ "ESCENARIO_PIRAMIDE", "oasis" },
		{ "ESCENARIO_REMANSO", "remanso" },
		{ "ESCENARIO_SALA_GUERRA", "palacio_rey" },
		{ "ESCENARIO_TEMPLO_REINA", "palacio_reina" },
		{ "ESCENARIO_TUNDRA", "tundra_nevada" },
		{ "ESCENARIO_ZONAQUE", "zonaque_nevada" }
	};

	/// <summary>
	/// Filled by Init from stats. Since stats holds only these three categories, stats_total equals
	/// the sum of the other three.
	/// </summary>
	public static int stats_total = 0;
	public static int total_dialogs = 0;
	public static int total_texts = 0;
	public static int total_achievements = 0;

	public static void Init()
	{
		navegacionEscenarioActivo = null;

		datapath = Path.GetFullPath(".") + "/gamedata/";
		
		if (!Directory.Exists(datapath)) { Directory.CreateDirectory(datapath); }
		if (!Directory.Exists(datapath + "/gameshots/")) { Directory.CreateDirectory(datapath + "/gameshots/"); }
		
		formulas = GetFormulas();
		forjables = new Dictionary<string, string[]>();
		foreach (Formula f in formulas)
		{
			// A recipe such as "Fluido+Luz+Paz" becomes {Fluido, Luz, Paz} under
			// FrascoAguaEncantada. A repeated result name would make Add throw.
			forjables.Add(f.result, f.recipe.Split('+'));
		}

		caminanteScript = caminante.GetComponent<CaminanteScript>();
		caminanteAnimator = caminanteSprite.GetComponent<tk2dSpriteAnimator>();
		caminantePasos = caminante.GetComponent<CaminantePasosScript>();
		
		// cam must already be assigned before Init runs, because these components are read from
		// it.
		zoomScript = cam.GetComponent<ZoomScript>();
		moveCamScript = cam.GetComponent<MoveCameraScript>();

		interfazNotificaciones.gameObject.SetActive(true);
		interfazNotificacionLogro.gameObject.SetActive(true);
		interfazCuadroTexto.gameObject.SetActive(true);

		// For example, two sceneries holding 3 and 2 dialog ids add 5 to both total_dialogs and
		// stats_total.
		foreach (string key in stats.Keys)
		{
			foreach (string key2 in stats[key].Keys)
			{
				stats_total += stats[key][key2].Count;
				if (key.Equals("dialog"))
				{
					total_dialogs += stats[key][key2].Count;
				}
				else if (key.Equals("text"))
				{
					total_texts += stats[key][key2].Count;
				}
				else if (key.Equals("achievement"))
				{
					total_achievements += stats[key][key2].Count;
				}
			}
		}
	}

	/// <summary>
	/// 37 fixed recipes, ordered by result name. Each recipe lists three essences in alphabetical
	/// order joined by '+', and no two recipes share a result, which the forjables dictionary
	/// depends on.
	/// </summary>
	public static List<Formula> GetFormulas()
	{
		List<Formula> list = new List<Formula>();

		list.Add(new Formula("Atmosfera+Belleza+Relacion", "AbanicoAtmosferico"));
		list.Add(new Formula("Metal+Relacion+Tiempo", "AgujasDestino"));
		list.Add(new Formula("Atmosfera+Paz+Tejido", "AlfombraMagica"));
		list.Add(new Formula("Emocion+Inocencia+Luz", "ArcoIris"));
		list.Add(new Formula("Discordia+Energia+Oscuridad", "BombaHumo"));
		list.Add(new Formula("Espacio+Mineral+Sonido", "CantimploraJade"));
		list.Add(new Formula("Discordia+Oscuridad+Tejido", "CapaEterea"));
		list.Add(new Formula("Emocion+Hedonismo+Inocencia", "Chuches"));
		list.Add(new Formula("Atmosfera+Fluido+Melancolia", "CopoNieve"));
		list.Add(new Formula("Luz+Oscuridad+Tiempo", "Cronopason"));
		list.Add(new Formula("Ira+Metal+Oscuridad", "DagaInfalible"));
		list.Add(new Formula("Inocencia+Luz+Tiempo", "EmblemaMinisterio"));
		list.Add(new Formula("Apertura+Correspondencia+Oscuridad", "EmblemaQue"));
		list.Add(new Formula("Correspondencia+Cristal+Melancolia", "EspejoFractal"));
		list.Add(new Formula("Fluido+Luz+Paz", "FrascoAguaEncantada"));
		list.Add(new Formula("Delirio+Emocion+Hedonismo", "GalletaSorpresa"));
		list.Add(new Formula("Atmosfera+Inocencia+Relacion", "GloboAerostatico"));
		list.Add(new Formula("Honor+Relacion+Sonido", "Juramento"));
		list.Add(new Formula("Energia+Oscuridad+Relacion", "LamparaNocturna"));
		list.Add(new Formula("Apertura+Espacio+Tiempo", "LlavePlata"));
		list.Add(new Formula("Conocimiento+Espacio+Orden", "MandoUniversal"));
		list.Add(new Formula("Conocimiento+Mineral+Oscuridad", "MapaSubterraneo"));
		list.Add(new Formula("Caos+Juicio+Metal", "MartilloQuebrador"));
		list.Add(new Formula("Evolucion+Oscuridad+Renovacion", "MascaraPrincesa"));
		list.Add(new Formula("Espacio+Relacion+Tejido", "OvilloDorado"));
		list.Add(new Formula("Apertura+Honor+Madera", "PaloEscoba"));
		list.Add(new Formula("Amor+Atmosfera+Belleza", "PerfumeSugestivo"));
		list.Add(new Formula("Conocimiento+Creatividad+Tiempo", "PergaminoPerdido"));
		list.Add(new Formula("Caos+Emocion+Energia", "PetardoFlamigero"));
		list.Add(new Formula("Apertura+Delirio+Tejido", "RedAtrapasuenos"));
		list.Add(new Formula("Fluido+Inocencia+Luz", "SemillaLuz"));
		list.Add(new Formula("Orden+Relacion+Sonido", "SilbatoConclave"));
		list.Add(new Formula("Apertura+Avaricia+Mineral", "Taladro"));
		list.Add(new Formula("Apertura+Espacio+Orden", "TarjetaDorada"));
		list.Add(new Formula("Apertura+Caos+Espacio", "TarjetaMagenta"));
		list.Add(new Formula("Apertura+Creatividad+Mineral", "TizaOnirica"));
		list.Add(new Formula("Energia+Espacio+Relacion", "TransistorOptimizado"));

		return list;
	}

	/// <summary>
	/// True while the current clip name starts with Idle; the Astral clips played by the idle
	/// helpers do not count.
	/// </summary>
	public static bool IsIdle()
	{
		return caminanteAnimator.CurrentClip.name.StartsWith("Idle");
	}

	/// <summary>
	/// Stops footsteps, clears mirroring and plays a front-facing clip. It plays the astral clip on
	/// the astral plane and the Inside clip in scenery without wind. Otherwise it plays the 2
	/// variant when NubesScript.sign is 1 and the plain clip in other cases. A null
	/// Settings.scenery skips the Inside check and falls through to the sign test.
	/// </summary>
	public static void SetIdle()
	{
		caminantePasos.StopSteps();
		FlipWanderer(false);

		if (CaminanteObjetosScript.planoAstral)
		{
			caminanteAnimator.Play("Astral/Down");
		}
		else
		{
			if (Settings.scenery != null && !EscenariosScript.dictionary[Settings.scenery].wind)
			{
				caminanteAnimator.Play("Idle/Down/Inside");
			}
			else if (NubesScript.sign == 1)
			{
				caminanteAnimator.Play("Idle/Down2");
			}
			else
			{
				caminanteAnimator.Play("Idle/Down");
			}
		}
	}

	/// <summary>
	/// Same choice as SetIdle but for the back-facing clips; the astral branch returns early.
	/// </summary>
	public static void SetIdleUp()
	{
		caminantePasos.StopSteps();
		FlipWanderer(false);

		if (CaminanteObjetosScript.planoAstral)
		{
			caminanteAnimator.Play("Astral/Up");
			return;
		}

		if (!EscenariosScript.dictionary[Settings.scenery].wind)
		{
			caminanteAnimator.Play("Idle/Up/Inside");
		}
		else if (NubesScript.sign == 1)
		{
			caminanteAnimator.Play("Idle/Up2");
		}
		else
		{
			caminanteAnimator.Play("Idle/Up");
		}
	}

	/// <summary>
	/// Up-right has a single non-astral clip, with no wind or Inside variants.
	/// </summary>
	public static void SetIdleUpRight()
	{
		caminantePasos.StopSteps();
		FlipWanderer(false);

		if (CaminanteObjetosScript.planoAstral)
		{
			caminanteAnimator.Play("Astral/Up");
		}
		else
		{
			caminanteAnimator.Play("Idle/Up/Right");
		}
	}

	/// <summary>
	/// Up-left reuses the up-right clip mirrored through FlipWanderer; the astral clip is played
	/// unmirrored.
	/// </summary>
	public static void SetIdleUpLeft()
	{
		caminantePasos.StopSteps();
		
		if (CaminanteObjetosScript.planoAstral)
		{
			FlipWanderer(false);
			caminanteAnimator.Play("Astral/Up");
		}
		else
		{
			FlipWanderer(true);
			caminanteAnimator.Play("Idle/Up/Right");
		}
	}

	public static void SetIdleRight()
	{
		caminantePasos.StopSteps();
		FlipWanderer(false);

		if (CaminanteObjetosScript.planoAstral)
		{
			caminanteAnimator.Play("Astral/Right");
		}
		else if (!EscenariosScript.dictionary[Settings.scenery].wind)
		{
			caminanteAnimator.Play("Idle/Right/Inside");
		}
		else if (NubesScript.sign == 1)
		{
			caminanteAnimator.Play("Idle/Right2");
		}
		else
		{
			caminanteAnimator.Play("Idle/Right");
		}
	}

	/// <summary>
	/// Outside the astral plane, facing left is a right-facing clip mirrored: Inside without wind,
	/// Idle/Right when sign is 1, otherwise Idle/Right2. The astral plane has its own Left clip, so
	/// it is not flipped.
	/// </summary>
	public static void SetIdleLeft()
	{
		caminantePasos.StopSteps();

		if (CaminanteObjetosScript.planoAstral)
		{
			FlipWanderer(false);
			caminanteAnimator.Play("Astral/Left");
		}
		else if (!EscenariosScript.dictionary[Settings.scenery].wind)
		{
			FlipWanderer(true);
			caminanteAnimator.Play("Idle/Right/Inside");
		}
		else if (NubesScript.sign == 1)
		{
			FlipWanderer(true);
			caminanteAnimator.Play("Idle/Right");
		}
		else
		{
			FlipWanderer(true);
			caminanteAnimator.Play("Idle/Right2");
		}
	}

	/// <summary>
	/// An IAjusteProfundidad component adds its offset to the vertical difference, so the facing
	/// test uses that adjusted height.
	/// </summary>
	public static void SetIdleAuto(Transform t)
	{
		float distx = t.position.x - caminante.transform.position.x;
		float disty = t.position.y - caminante.transform.position.y;

		if (t.GetComponent<IAjusteProfundidad>() != null)
		{
			disty = disty + t.GetComponent<IAjusteProfundidad>().GetOffsetY();
		}

		SetIdleAuto(distx, disty);
	}

	public static void SetIdleAuto(Vector2 pos)
	{
		float distx = pos.x - caminante.transform.position.x;
		float disty = pos.y - caminante.transform.position.y;

		SetIdleAuto(distx, disty);
	}

	/// <summary>
	/// Within 0.2 units horizontally, the walker faces up when the target is above and down
	/// otherwise. Further out it faces right or left, using the upward diagonal only when disty
	/// exceeds 0.2. For example, distx -1 and disty 0.1 give SetIdleLeft, while distx 0.1 and disty
	/// 0 give SetIdle.
	/// </summary>
	public static void SetIdleAuto(float distx, float disty)
	{
		if (Mathf.Abs(distx) < 0.2f)
		{
			if (disty > 0f)
			{
				Globals.SetIdleUp();
			}
			else
			{
				Globals.SetIdle();
			}
		}
		else
		{
			if (distx > 0f)
			{
				if (disty > 0.2f)
				{
					Globals.SetIdleUpRight();
				}
				else
				{
					Globals.SetIdleRight();
				}
			}
			else
			{
				if (disty > 0.2f)
				{
					Globals.SetIdleUpLeft();
				}
				else
				{
					Globals.SetIdleLeft();
				}
			}
		}
	}

	/// <summary>
	/// Mirrors the sprite, reflection and night filter together with an x scale of -1 so the three
	/// stay aligned; false restores scale one on all three.
	/// </summary>
	public static void FlipWanderer(bool flip)
	{
		if (flip)
		{
			caminanteSprite.GetComponent<tk2dBaseSprite>().scale = new Vector3(-1f, 1f, 1f);

			caminanteScript.caminanteReflejo.GetComponent<tk2dBaseSprite>().scale = new Vector3(-1f, 1f, 1f);
			caminanteScript.caminanteFiltroNoche.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		else
		{
			caminanteSprite.GetComponent<tk2dBaseSprite>().scale = Vector3.one;

			caminanteScript.caminanteReflejo.GetComponent<tk2dBaseSprite>().scale = Vector3.one;
			caminanteScript.caminanteFiltroNoche.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Only the walker's x and y are tested against the rect.
	/// </summary>
	public static bool IsWandererInsideRect(Rect rect)
	{
		if (rect.Contains(new Vector2(caminante.transform.position.x, caminante.transform.position.y)))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Converts the input manager's screen position to world space and sets z to 0.
	/// </summary>
	public static Vector3 GetMousePosition()
	{
		Vector3 v = cam.ScreenToWorldPoint (InputManager.GetMousePosition());
		
		return new Vector3(v.x, v.y, 0f);
	}

	/// <summary>
	/// Keeps the x and y extents and flattens z to zero.
	/// </summary>
	public static Bounds Get2DBounds(Bounds bounds)
	{
		Bounds bounds2;
		bounds2 = new Bounds ();
		bounds2.SetMinMax(new Vector3(bounds.min.x, bounds.min.y), new Vector3(bounds.max.x, bounds.max.y));
		
		return bounds2;
	}

	public static Vector3 Vector3To2D(Vector3 v)
	{
		return new Vector3 (v.x, v.y);
	}

	/// <summary>
	/// As an iterator it runs only when started with StartCoroutine; it deactivates the object
	/// after the delay.
	/// </summary>
	public static IEnumerator DisableSub(GameObject o, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		o.SetActive(false);
	}

	/// <summary>
	/// Returns a copy of an id's rows with any text:/ prefix removed. The language is langId when
	/// given, English when no profile is loaded, and otherwise the profile's language. Cloning lets
	/// key substitution edit rows without altering Globals.texts. A missing id or language throws
	/// KeyNotFoundException.
	/// </summary>
	public static string[,] GetTexts(string id, string langId = null, int maxLineLength = 0)
	{
		string[,] texts;
		if (langId != null)
		{
			texts = (string[,]) Globals.texts[id.Replace("text:/", "")][langId].Clone();
		}
		else
		{
			if (Settings.serializableSettings.currentProfile == null)
			{
				texts = (string[,]) Globals.texts[id.Replace("text:/", "")]["en"].Clone();
			}
			else
			{
				texts = (string[,]) Globals.texts[id.Replace("text:/", "")][Settings.GetCurrentProfile().lang].Clone();
			}
		}

		for (int i = 0; i < texts.GetLength(0); i++)
		{
			string textRules = texts[i,1];

			// Rules starting with key: hold one line per controller in the form
			// key:controller:value. Only lines whose second field equals the current controller's
			// name are applied.
			if (textRules != null && textRules.StartsWith("key:"))
			{
				string[] textRulesLines = textRules.Trim().Split('\n');

				foreach (string s in textRulesLines)
				{
					string[] r = s.Split(':');
					if (r[1].Equals(Settings.GetCurrentProfile().controller.ToString()))
					{
						// Several values fill numbered markers: for key:C:A:B, %KEY1% becomes A
						// and %KEY2% becomes B. A single value replaces %KEY%.
						if (r.Length > 3)
						{
							for (int j = 2; j < r.Length; j++)
							{
								texts[i,0] = texts[i,0].Replace("%KEY" + (j - 1) + "%", r[j]);
							}
						}
						else
						{
							texts[i,0] = texts[i,0].Replace("%KEY%", r[2]);
						}
					}
				}
				
				// Substitution changes the length, so the row is rewrapped after the load-time
				// line breaks are turned back into spaces. Rows without key rules keep their
				// load-time wrapping.
				if (maxLineLength > 0)
				{
					texts[i,0] = WrapText(texts[i,0].Replace("\n", " "), maxLineLength);
				}
			}
		}

		return texts;
	}

	/// <summary>
	/// Greedy word wrap in which source line breaks become a &lt;br/&gt; token that forces a break.
	/// Color tags of the form &lt;color=#......ff&gt; and &lt;/color&gt; do not count toward
	/// length. The running line's length includes its trailing space, so with a limit of 10, "aaaa
	/// bbbb cccc" becomes "aaaa bbbb" then "cccc" (5 + 4 fits, 10 + 4 does not). Long words are
	/// never split.
	/// </summary>
	public static string WrapText(string text, int maxLineLength)
	{
		string str = "";

		if (maxLineLength > 0)
		{
			text = System.Text.RegularExpressions.Regex.Replace(text, "\\r\\n?|\\n", " <br/> ");
			string[] words = text.Split(' ');
			string str2 = "";

			foreach (string word in words)
			{
				int n = System.Text.RegularExpressions.Regex.Replace(word, "<color=#......ff>|</color>", "").Length;
				int n2 = System.Text.RegularExpressions.Regex.Replace(str2, "<color=#......ff>|</color>", "").Length;

				if (word.Equals("<br/>"))
				{
					str = str + str2.TrimEnd() + "\n";
					str2 = "";
				}
				else if ((n2 + n) > maxLineLength)
				{
					str = str + str2.TrimEnd() + "\n";
					str2 = word + " ";
				}
				else
				{
					str2 = str2 + word + " ";
				}
			}

			str += str2.TrimEnd();
		}
		else
		{
			str = text;
		}

		return str;
	}
	
	/// <summary>
	/// Returns the text of the description row that GetObjectCurrentDescription selects for the
	/// object.
	/// </summary>
	public static string GetObjectText(string objectName, string textId, List<string> textRefs)
	{
		string[,] descriptions = GetObjectDescriptions(textId);
		int i = GetObjectCurrentDescription(objectName, descriptions, textRefs);

		return descriptions[i, 0];
	}
	
	public static string[,] GetObjectDescriptions(string textId)
	{
		string[,] descriptions = null;
		
		if (textId != null && textId.StartsWith("I"))
		{
			string[,] d = Globals.GetTexts(textId);
			
			descriptions = new string[1,2];
			descriptions[0, 0] = d[0, 0];
		}
		else if (textId != null && !textId.Trim().Equals(""))
		{
			descriptions = Globals.GetTexts(textId);
		}

		return descriptions;
	}

	/// <summary>
	/// Scores each row and returns the best index, with ties going to the earlier row and 0 when
	/// nothing scores. The stored currentDescription row gets 1. Status rows are skipped unless
	/// they name the object's status, and gain 1000 if it changed. Ref rows are skipped unless a
	/// rule line is in textRefs, and gain ten times their index. For example, a current row 0
	/// without rules scores 1, while a matching ref row 2 scores 20 and wins.
	/// </summary>
	public static int GetObjectCurrentDescription(string objectName, string[,] descriptions, List<string> textRefs)
	{
		int currentDesc = 0;
		int selectedDesc = 0;
		
		if (Settings.sceneryObjects.ContainsKey(objectName))
		{
			currentDesc = Settings.sceneryObjects[objectName].currentDescription;
		}
		
		int f1 = 0;
		
		for (int i = 0; i < descriptions.GetLength(0); i++)
		{
			int f2 = 0;
			
			if (currentDesc == i)
			{
				f2 = 1;
			}
			
			string descRules = descriptions[i, 1];
			
			if (descRules != null && descRules.Trim().Length > 0)
			{
				if (descRules.Contains("status:"))
				{
					string status = null;
					
					if (Settings.sceneryObjects.ContainsKey(objectName))
					{
						status = Settings.sceneryObjects[objectName].Status;
					}
					
					if (status == null || status.Equals("") || !descRules.Contains("status:" + status))
					{
						continue;
					}
					else
					{
						if (Settings.sceneryObjects[objectName].StatusChanged)
						{
							f2 += 1000;
						}
					}
				}
				
				if (descRules.Contains("ref:"))
				{
					string[] rules = descRules.Trim().Split('\n');
					bool f = false;
					
					foreach (string rule in rules)
					{
						if (rule.Contains("ref:") && textRefs.Contains(rule))
						{
							f = true;
							f2 += i * 10;
							break;
						}
					}
					
					if (!f)
					{
						continue;
					}
				}
			}
			
			if (f2 > f1)
			{
				f1 = f2;
				selectedDesc = i;
			}
		}

		return selectedDesc;
	}

	/// <summary>
	/// Walks up to the root, building a path such as Root/Child/Leaf; the GameObject overload
	/// returns the literal string null for a null object.
	/// </summary>
	public static string GetGameObjectPath(Transform transform)
	{
		string str = transform.name;
		
		while (transform.parent != null)
		{
			transform = transform.parent;
			str = transform.name + "/" + str;
		}
		
		return str;
	}

	public static string GetGameObjectPath(GameObject obj)
	{
		if (obj != null)
		{
			return GetGameObjectPath(obj.transform);
		}

		return "null";
	}

	/// <summary>
	/// Matches red, green and blue within 0.01 of the named navigation color and ignores alpha; an
	/// unknown id throws KeyNotFoundException.
	/// </summary>
	public static bool IsColor(Color color, string id)
	{
		return (Mathf.Abs(color.r - NavegacionScript.colors[id].r) < 0.01f &&
		Mathf.Abs(color.g - NavegacionScript.colors[id].g) < 0.01f &&
		Mathf.Abs(color.b - NavegacionScript.colors[id].b) < 0.01f);
	}
}
