using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The notebook, with three tabs: "Mapa" (the map images of the places opened so far), "Textos" (the texts and
/// dialogues read, one per page) and "Logros" (the achievements obtained, then the others with their progress).
/// CaminanteScript activates it and runs AbrirInterfazSub; Escape, the key of the tab shown or a click outside
/// closes it, the other tab keys, Tab and a click on a tab header switch tabs.
/// </summary>
public class InterfazTextosLogrosScript : MonoBehaviour {
	public static readonly string[] tabs = { "Mapa", "Textos", "Logros" };

	public SpriteRenderer fondo;
	// Content and header of each tab, in the order of tabs.
	public GameObject[] paginas;
	public tk2dSprite[] pestanas;
	// Each map image is named after the Settings.sceneryObjects entry that reveals it.
	public GameObject[] imagenesMapa;
	public TextMesh tituloMapa;
	// The listing of the Textos and Logros tabs, and its page counter.
	public TextMesh texto;
	public TextMesh pagina;
	public int lineasPorPagina = 14;
	[HideInInspector] public string tab;
	[HideInInspector] public List<string> listado = new List<string>();
	[HideInInspector] public int currentPage;
	[HideInInspector] public bool opened;

	void Update () {
		if (!opened) return;
		if (InputManager.Escape() || (InputManager.Map() && tab == "Mapa") || (InputManager.Texts() && tab == "Textos") || (InputManager.Achievements() && tab == "Logros")) {
			StartCoroutine(Close());
		} else if (InputManager.Map() && MapaDisponible()) {
			MostrarPestana("Mapa");
		} else if (InputManager.Texts()) {
			MostrarPestana("Textos");
		} else if (InputManager.Achievements()) {
			MostrarPestana("Logros");
		} else if (InputManager.MenuTab()) {
			// Shift-Tab goes back; the map is skipped while it is closed.
			int i = Array.IndexOf(tabs, tab);
			do { i = (i + (InputManager.MenuShiftTab() ? tabs.Length - 1 : 1)) % tabs.Length; } while (tabs[i] == "Mapa" && !MapaDisponible());
			MostrarPestana(tabs[i]);
		} else if (tab != "Mapa" && InputManager.PageDown() && currentPage < listado.Count - 1) {
			currentPage++;
			MostrarPagina();
		} else if (tab != "Mapa" && InputManager.PageUp() && currentPage > 0) {
			currentPage--;
			MostrarPagina();
		} else if (!Globals.Get2DBounds(fondo.bounds).Contains(Globals.GetMousePosition())) {
			Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
			if (InputManager.MouseLeftClick()) {
				SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
				StartCoroutine(Close());
			}
		} else {
			if (Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-cerrar")) {
				Globals.punteroScript.SetPuntero("Puntero");
			}
			for (int i = 0; i < tabs.Length; i++) {
				if (InputManager.MouseLeftClick() && tabs[i] != tab && (tabs[i] != "Mapa" || MapaDisponible()) && Globals.Get2DBounds(pestanas[i].GetComponent<MeshRenderer>().bounds).Contains(Globals.GetMousePosition())) {
					SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
					MostrarPestana(tabs[i]);
				}
			}
		}
	}

	/// <summary>
	/// Opens on the given tab; null reopens the last tab shown, or the first one. The map tab needs the
	/// platforms open, as in CaminanteScript.
	/// </summary>
	public IEnumerator AbrirInterfazSub(string tab) {
		NavegacionScript.navigation = false;
		InterfacesCaminanteScript.interactionLock = true;
		Globals.SetIdle();
		Globals.punteroScript.SetPuntero("Puntero-espera");
		SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir", true);
		tab = tab ?? this.tab ?? tabs[0];
		UpdateMap();
		MostrarPestana(tab == "Mapa" && !MapaDisponible() ? "Textos" : tab);
		yield return new WaitForSeconds(0.6f);
		// The map buttons answer only while MenuScript.interaction is set.
		MenuScript.interaction = true;
		Globals.punteroScript.SetPuntero("Puntero");
		opened = true;
	}

	IEnumerator Close () {
		opened = false;
		MenuScript.interaction = false;
		tituloMapa.text = "";
		Globals.punteroScript.SetPuntero("Puntero-espera");
		SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar", true);
		yield return new WaitForSeconds(0.6f);
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		Globals.punteroScript.SetPuntero("Puntero");
		gameObject.SetActive(false);
	}

	bool MapaDisponible () {
		return DevController._mementoMori || (Settings.sceneryObjects.ContainsKey("Plataformas") && "ABIERTAS".Equals(Settings.sceneryObjects["Plataformas"].Status));
	}

	void MostrarPestana (string tab) {
		this.tab = tab;
		for (int i = 0; i < tabs.Length; i++) {
			paginas[i].SetActive(tabs[i] == tab);
			pestanas[i].color = tabs[i] == tab ? Color.white : new Color(1f, 1f, 1f, 0.5f);
		}
		tituloMapa.text = "";
		listado = tab == "Textos" ? ListarTextos() : tab == "Logros" ? ListarLogros() : new List<string>();
		currentPage = 0;
		MostrarPagina();
		if (tab == "Mapa") RefreshMapButtons(null, true);
	}

	void MostrarPagina () {
		texto.text = listado.Count > 0 ? listado[currentPage] : "";
		pagina.text = listado.Count > 1 ? String.Format("{0}/{1}", currentPage + 1, listado.Count) : "";
	}

	/// <summary>
	/// One page per text or dialogue read: where and from whom, then every line of it; dialogues in their
	/// speaker's colour.
	/// </summary>
	List<string> ListarTextos () {
		List<string> paginas = new List<string>();
		foreach (List<SerializableSettings.Text> lista in new[] { Settings.texts, Settings.dialogs }) {
			foreach (SerializableSettings.Text t in lista) {
				string[,] lineas = Globals.GetTexts(t.textId);
				string cuerpo = "";
				for (int i = 0; i < lineas.GetLength(0); i++) cuerpo += (i > 0 ? "\n" : "") + lineas[i, 0];
				if (lista == Settings.dialogs) {
					cuerpo = String.Format("<color=#{0:x2}{1:x2}{2:x2}ff>{3}</color>", (int)(t.color.x * 255f), (int)(t.color.y * 255f), (int)(t.color.z * 255f), cuerpo);
				}
				paginas.Add(Globals.GetTexts(t.scenery)[0, 0] + " - " + Globals.GetTexts(t.descId)[0, 0] + "\n\n" + Globals.WrapText(cuerpo, 70));
			}
		}
		return paginas;
	}

	/// <summary>
	/// Every obtained achievement first (the game's, then the profile's), then the table's others greyed with their
	/// parts done; lineasPorPagina lines a page. Profile achievements (AchievementsManager.profileAchievements) are
	/// read from the profile.
	/// </summary>
	List<string> ListarLogros () {
		List<string> ganados = new List<string>(Settings.achievements);
		ganados.AddRange(Array.FindAll(AchievementsManager.profileAchievements, id => Settings.GetCurrentProfile().achievements.Contains(id) && !ganados.Contains(id)));
		List<string> obtenidos = ganados.ConvertAll(id => Globals.GetTexts(id)[0, 0]), pendientes = new List<string>();
		foreach (KeyValuePair<string, string[]> logro in AchievementsManager._achievements) {
			bool perfil = Array.IndexOf(AchievementsManager.profileAchievements, logro.Key) >= 0;
			Dictionary<string, List<string>> progreso = perfil ? Settings.GetCurrentProfile().achievementProgress : Settings.achievementProgress;
			if (!ganados.Contains(logro.Key)) {
				pendientes.Add(String.Format("<color=#808080ff>{0} {1}/{2}</color>", Globals.GetTexts(logro.Key)[0, 0], progreso.ContainsKey(logro.Key) ? progreso[logro.Key].Count : 0, logro.Value.Length));
			}
		}
		obtenidos.AddRange(pendientes);
		List<string> paginas = new List<string>();
		for (int i = 0; i < obtenidos.Count; i += lineasPorPagina) {
			paginas.Add(String.Join("\n", obtenidos.GetRange(i, Math.Min(lineasPorPagina, obtenidos.Count - i))));
		}
		return paginas;
	}

	/// <summary>
	/// Shows each map image whose entry is in Settings.sceneryObjects, and keeps as each map button's
	/// listaDestinos the destinations that are not inside a hidden image. Works while the notebook is inactive.
	/// </summary>
	public void UpdateMap () {
		foreach (GameObject imagen in imagenesMapa) {
			imagen.SetActive(Settings.sceneryObjects.ContainsKey(imagen.name));
		}
		foreach (BotonMapa boton in paginas[0].GetComponentsInChildren<BotonMapa>(true)) {
			boton.listaDestinos = new List<tk2dSprite>();
			foreach (tk2dSprite destino in boton.destinos) {
				Transform t = destino.transform;
				while (t != null && t != paginas[0].transform && t.gameObject.activeSelf) t = t.parent;
				if (t == null || t == paginas[0].transform) boton.listaDestinos.Add(destino);
			}
		}
	}

	/// <summary>
	/// Highlights the map button with textId and its destinations, and dims the rest; reset dims them all.
	/// </summary>
	public void RefreshMapButtons (string textId, bool reset) {
		string seleccion = reset ? null : textId;
		BotonMapa[] botones = paginas[0].GetComponentsInChildren<BotonMapa>(true);
		foreach (BotonMapa boton in botones) {
			boton.icon.color = new Color(1f, 1f, 1f, 0.5f);
			foreach (tk2dSprite destino in boton.destinos) destino.color = new Color(1f, 1f, 1f, 0.5f);
		}
		foreach (BotonMapa boton in botones) {
			if (boton.textId == seleccion) {
				boton.icon.color = Color.white;
				foreach (tk2dSprite destino in boton.listaDestinos) destino.color = Color.white;
			}
		}
	}
}
