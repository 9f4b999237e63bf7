/*
 * Bootstraps the game scene. Awake copies each inspector-assigned object into the static Globals
 * fields and builds the action lookup from the actions menu. It then hides the walker sprite,
 * meditation interface and world layers, and loads every localized text into Globals.texts while
 * tallying per-scenery stat ids. Only after that does it call Globals.Init, Settings.Init and the
 * scenery init. Start runs afterwards and either skips past the menu through DevController or
 * shows and initializes the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using MiniJSON;

public class GameInit : MonoBehaviour
{
	public string escenarioInicial;
	public GameObject caminante;
	public GameObject caminanteSprite;
	public GameObject caminantePreview;
	public GameObject puntero;
	public GameObject barraOpciones;
	public GameObject interfazMeditacion;
	public GameObject inventarioEsencias;
	public GameObject inventarioObjetos;
	public GameObject interfazDescripciones;
	public GameObject textoDescripcionInv;
	public GameObject interfazIdentificacion;
	public GameObject textoIdentificacion;
	public GameObject interfazTextos;
	public GameObject interfazDialogos;
	public GameObject interfazNotificaciones;
	public GameObject interfazCuadroTexto;
	public GameObject interfazArcon;
	public GameObject interfazTransportes;
	public GameObject interfazTuneles;
	public GameObject interfazEspejos;
	public GameObject interfazMonolito;
	public GameObject interfazTextosLogros;
	public GameObject interfazNotificacionLogro;
	public GameObject iconoGuardado;
	public GameObject menuAcciones;
	public GameObject filtroNegro;
	public GameObject fondos;
	public GameObject filtros;
	public GameObject escenarios;
	public GameObject objetos;
	public GameObject menu;

	public GameObject pointPrefab;
	
	void Awake ()
	{
		Globals.escenarioInicial = escenarioInicial;
		Globals.timeScript = GetComponent<TimeScript>();

		Globals.environmentSoundManager = GetComponent<EnvironmentSoundManager> ();

		Globals.caminante = caminante;
		Globals.caminanteSprite = caminanteSprite;
		Globals.caminantePreview = caminantePreview;
		Globals.puntero = puntero;
		Globals.punteroScript = puntero.GetComponent<PunteroScript>();
		Globals.barraOpciones = barraOpciones;
		Globals.interfazMeditacion = interfazMeditacion;
		Globals.inventarioEsencias = inventarioEsencias;
		Globals.inventarioObjetos = inventarioObjetos;
		Globals.interfazDescripciones = interfazDescripciones;
		Globals.textoDescripcionInv = textoDescripcionInv;
		Globals.interfazIdentificacion = interfazIdentificacion;
		Globals.textoIdentificacion = textoIdentificacion;
		Globals.interfazTextos = interfazTextos;
		Globals.interfazDialogos = interfazDialogos;
		// These three panels are stored by their script component, not as GameObjects, so the
		// assigned objects must carry those components.
		Globals.interfazNotificaciones = interfazNotificaciones.GetComponent<InterfazNotificacionesScript>();
		Globals.interfazCuadroTexto = interfazCuadroTexto.GetComponent<InterfazCuadroTextoScript>();
		Globals.interfazArcon = interfazArcon;
		Globals.interfazTransportes = interfazTransportes;
		Globals.interfazTuneles = interfazTuneles;
		Globals.interfazEspejos = interfazEspejos;
		Globals.interfazMonolito = interfazMonolito;
		Globals.interfazTextosLogros = interfazTextosLogros;
		Globals.interfazNotificacionLogro = interfazNotificacionLogro.GetComponent<InterfazNotificacionLogroScript>();
		Globals.iconoGuardado = iconoGuardado;
		Globals.menuAcciones = menuAcciones;
		// Keyed by each action script's action string. The true argument includes inactive
		// children, and Add throws if two scripts share an action string.
		Globals.acciones = new Dictionary<string, ObjetoAccionScript>();
		foreach (ObjetoAccionScript accion in Globals.menuAcciones.GetComponentsInChildren<ObjetoAccionScript>(true))
		{
      Globals.acciones.Add(accion.action, accion);
		}

		Globals.filtroNegro = filtroNegro;
		Globals.fondos = fondos;
		Globals.filtros = filtros;
		Globals.escenarios = escenarios;
		Globals.objetos = objetos;
		Globals.menu = menu;

		Globals.pointPrefab = pointPrefab;

		Globals.caminanteSprite.SetActive(false);
		Globals.interfazMeditacion.SetActive(false);
		Globals.fondos.SetActive(false);
		Globals.filtros.SetActive(false);
		Globals.escenarios.SetActive(false);
		Globals.objetos.SetActive(false);

		// Must run before Globals.Init, which sums the per-scenery id lists filled here into its
		// totals. Globals.Init also reads the walker and panel references assigned above.
		LoadTexts();

		Globals.Init();
		Settings.Init();
		Globals.escenarios.GetComponent<EscenariosScript>().Init();
	}

	void Start()
	{
		// A development flag bypasses the main menu; otherwise the menu object is activated first
		// and then its MenuScript is initialized.
		if (DevController._skipMenu)
		{
			DevController.SkipMenu();
		}
		else
		{
			menu.SetActive(true);
			menu.GetComponent<MenuScript>().Init();
		}
	}

	/// <summary>
	/// Parses the therefore_texts JSON resource, a list of entries with id, type, scenery and
	/// per-language text lists, into Globals.texts keyed by id and then language code. Nothing
	/// loads if the resource is missing, and a repeated id makes Globals.texts.Add throw.
	/// </summary>
	private void LoadTexts()
	{
		TextAsset textAsset = Resources.Load <TextAsset>("therefore_texts");

		if (textAsset != null)
		{
			List<object> texts = Json.Deserialize(textAsset.text) as List<object>;

			foreach (object textObj in texts as IList)
			{
				string id = (string) (textObj as IDictionary)["id"];
				string type = (string) (textObj as IDictionary)["type"];
				string scenery = (string) (textObj as IDictionary)["scenery"];
				IList _languages = (textObj as IDictionary)["languages"] as IList;
				Dictionary<string, string[,]> languages = new Dictionary<string, string[,]>();

				// Stat tallies count every id in a full build but only the listed demo ids in a
				// demo build. The texts themselves are loaded either way.
				if (!AppInit._buildDemo || AppInit.demoIds.Contains(id))
				{
					if (type.Equals("text") || type.Equals("dialog"))
					{
						// Both the text and dialog maps get an entry for the scenery, so a scenery
						// with only dialogs still has an empty text list and vice versa.
						if (!Globals.stats["text"].ContainsKey(scenery))	Globals.stats["text"].Add(scenery, new List<string>());
						if (!Globals.stats["dialog"].ContainsKey(scenery))	Globals.stats["dialog"].Add(scenery, new List<string>());
						Globals.stats[type][scenery].Add(id);
					}
					else if (type.Equals("interface") && id.StartsWith("LOGRO_"))
					{
						// Achievement ids are grouped under the scenery that AchievementsManager
						// assigns them; an id missing from that table throws KeyNotFoundException.
						string sceneryAchievement = AchievementsManager.sceneryAchievements[id];
						if (!Globals.stats["achievement"].ContainsKey(sceneryAchievement)) Globals.stats["achievement"].Add(sceneryAchievement, new List<string>());
						Globals.stats["achievement"][sceneryAchievement].Add(id);
					}
				}

				foreach (object langObj in _languages)
				{
					string language = (string) (langObj as IDictionary)["language"];
					IList _texts = (langObj as IDictionary)["texts"] as IList;
					// One row per text: column 0 holds the wrapped text and column 1 the raw rules
					// string that GetTexts and GetObjectCurrentDescription read later.
					string[,] texts2 = new string[_texts.Count,2];

					int a = 0;

					foreach (object textObj2 in _texts)
					{
						string text = (string) (textObj2 as IDictionary)["text"];
						int maxLineLength = 0;
						// The wrap width depends on the entry type; for example, a text entry
						// wraps at 59 characters. Unlisted types keep 0, for which WrapText
						// returns the text unchanged.
						switch (type)
						{
							case "dialog":
								maxLineLength = 128;
								break;
							case "inventory":
							case "essence":
								maxLineLength = 70;
								break;
							case "scenery":
								maxLineLength = 80;
								break;
							case "text":
								maxLineLength = 59;
								break;
						}

						texts2[a,0] = Globals.WrapText(text, maxLineLength);

						texts2[a, 1] = (string) (textObj2 as IDictionary)["rules"];

						a++;
					}

					languages.Add(language, texts2);
				}


				Globals.texts.Add(id, languages);
			}
		}
	}

}
