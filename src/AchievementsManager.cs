/*
 * Tracks achievement progress as sets of named parts and saves an achievement once every part is
 * recorded. The static constructor fills sceneryAchievements, and only ids in that map accept
 * progress. Awake builds the static _achievements table of required parts from the inspector
 * arrays and EscenariosScript.dictionary, so it must run before any progress call. AddProgress
 * writes to Settings.achievementProgress and saves with Settings.SaveAchievement, while
 * AddProfileProgress writes to the current profile and saves with Settings.SaveProfileAchievement.
 */
using System.Collections.Generic;
using System;


public class AchievementsManager : UnityEngine.MonoBehaviour {
	public Achievement[] achievements;
	public Achievement[] worldAchievements;
	public static Dictionary<string, string> sceneryAchievements;
	public static string[] profileAchievements;
	/// <summary>
	/// Shared by all instances and ordered by id; it is null until the first Awake, and every later
	/// Awake replaces it.
	/// </summary>
	public static SortedDictionary<string, string[]> _achievements;


	private void Awake () {
		_achievements = new SortedDictionary<string, string[]>();

		// Add throws ArgumentException on a repeated key, so ids must be unique across both arrays
		// and must differ from the three ids added below.
		foreach (var achievement in this.achievements)
			_achievements.Add(achievement.id, achievement.parts);

		foreach (var achievement in this.worldAchievements)
			_achievements.Add(achievement.id, achievement.parts);

		List<string> achievement_secretos = new List<string>();
		List<string> achievement_exp = new List<string>();
		List<string> achievement_esc = new List<string>();

		// Example: entries A and B that share textId t and are not secret, plus a secret entry C,
		// give LOGRO_ESCENARIOS {t}, LOGRO_EXPLORADOR {A, B, C} and LOGRO_ESC_SECRETOS {C}.
		foreach (string key in EscenariosScript.dictionary.Keys) {
			if (!achievement_secretos.Contains(EscenariosScript.dictionary[key].textId) && !EscenariosScript.dictionary[key].secret)
				achievement_secretos.Add(EscenariosScript.dictionary[key].textId);
			if (!achievement_exp.Contains(key)) achievement_exp.Add(key);
			if (!achievement_esc.Contains(key) && EscenariosScript.dictionary[key].secret) achievement_esc.Add(key);
		}

		_achievements.Add("LOGRO_ESCENARIOS", achievement_secretos.ToArray());
		_achievements.Add("LOGRO_EXPLORADOR", achievement_exp.ToArray());
		_achievements.Add("LOGRO_ESC_SECRETOS", achievement_esc.ToArray());
    }

	// Parameters list: id, part
	public void CallAddProgress(string parameters) {
		// "X#Y" gives id X and part Y. Text without '#' makes index [1] throw
		// IndexOutOfRangeException, and anything after a second '#' is ignored.
		string[] splitParameters = parameters.Split('#');
		AddProgress(splitParameters[0], splitParameters[1]);
	}
	
	// Parameters list: id, part
	public static void AddProgress(string id, string part) {
		// In demo builds, ids missing from AppInit.demoIds are dropped.
		if (AppInit._buildDemo && !AppInit.demoIds.Contains(id)) return;

		// The chain short-circuits: the id must be in both tables, and the part must be one of its
		// required parts and not yet recorded, so unknown or repeated parts change nothing.
		// _achievements must already be built when this runs.
		if (sceneryAchievements.ContainsKey(id) && _achievements.ContainsKey(id) && Array.Exists(_achievements[id], (string s) => { return s.Equals(part); }) && !Settings.achievementProgress[id].Contains(part)) {
			Settings.achievementProgress[id].Add(part);
			
			// Example: for parts {a, b}, adding a stops the scan at b. Adding b completes the set
			// and saves, and a second b is rejected above, so saving happens only on the
			// completing call.
			bool achiev = true;
			foreach (string item in _achievements[id])
				if (!Settings.achievementProgress[id].Contains(item)) {
					achiev = false;
					break;
				}
			
			if (achiev) Settings.SaveAchievement(id);
		}
	}

	/// <summary>
	/// Same '#' format and failure as CallAddProgress.
	/// </summary>
	public void CallAddProfileProgress(string parameters) {
		string[] splitParameters = parameters.Split('#');
		AddProfileProgress(splitParameters[0], splitParameters[1]);
	}
	
	// Parameters list: id, part
	public static void AddProfileProgress(string id, string part) {
		if (AppInit._buildDemo && !AppInit.demoIds.Contains(id)) return;

		// Same rules as AddProgress, but progress lives in the list of the profile that
		// Settings.GetCurrentProfile returns, fetched again at each use.
		if (sceneryAchievements.ContainsKey(id) && _achievements.ContainsKey(id) && Array.Exists(_achievements[id], (string s) => { return s.Equals(part); }) && !Settings.GetCurrentProfile().achievementProgress[id].Contains(part)) {
			Settings.GetCurrentProfile().achievementProgress[id].Add(part);
			
			bool achiev = true;
			foreach (string item in _achievements[id])
				if (!Settings.GetCurrentProfile().achievementProgress[id].Contains(item)) {
					achiev = false;
					break;
				}
			
			if (achiev)	Settings.SaveProfileAchievement(id);
		}
	}
	
	/// <summary>
	/// Runs once before the type is first used, so the map is filled before Awake or any progress
	/// call.
	/// </summary>
	static AchievementsManager() {
		sceneryAchievements = new Dictionary<string, string>();
		
		sceneryAchievements.Add("LOGRO_4LENTES", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_4SENDAS", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_ACELERAR", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_ALGARAZA", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_ARCON", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_BABILONIA", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_BOMBA", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_BRASEROS", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_CONFIANZA", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_DIALOGOS", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_ESC_SECRETOS", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_ESCENARIOS", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_ESENCIAS", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_ESENCIAS_PNJS", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_ESPECTRO", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_ESPEJOS", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_EXPLORADOR", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_FANTASMAS", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_INVISIBLE", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_MADRUGADA", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_MANFORJA", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_MUERTES", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_OLVIDADOS", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_PRIMAVERBA", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_RESETEAR", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_ROTURAS", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_SALMODIA", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_TEXTOS", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_TRANSPORTE", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_TUNELES", "GLOBAL_ACHIEVEMENT");
		sceneryAchievements.Add("LOGRO_NOVILUNIO", "ESCENARIO_BIBLIOTECA");
		sceneryAchievements.Add("LOGRO_PRIMAREGNUM", "ESCENARIO_BIBLIOTECA");
		sceneryAchievements.Add("LOGRO_TENAZ", "ESCENARIO_CARROMATO");
		sceneryAchievements.Add("LOGRO_ALARMA_CARROMATO", "ESCENARIO_CARROMATO");
		sceneryAchievements.Add("LOGRO_ARMARIO_CARROMATO", "ESCENARIO_CARROMATO");
		sceneryAchievements.Add("LOGRO_ATAQUE_TORVO", "ESCENARIO_FRONDA");
		sceneryAchievements.Add("LOGRO_MIRAGRO", "ESCENARIO_FRONDA");
		sceneryAchievements.Add("LOGRO_CUEVA_TORVO", "ESCENARIO_FRONDA");
		sceneryAchievements.Add("LOGRO_TORVO_TENAZ", "ESCENARIO_FRONDA");
		sceneryAchievements.Add("LOGRO_4ESTATUAS", "ESCENARIO_JARDINES");
		sceneryAchievements.Add("LOGRO_6MANDATOS", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_8ESTATUAS", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_BIBTIEMPO", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_ENSUENOS", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_ESENCIA_INMORTAL", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_EST_DEMIURGOS", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_EST_FORASTERO", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_EST_MINISTROS", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_EST_PRINCESA", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_EST_PRINCIPE", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_EST_REINA", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_EST_REY", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_EST_SALVAJES", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_LUMENICO", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_OLV_MARANA", "ESCENARIO_MARANA");
		sceneryAchievements.Add("LOGRO_GRABADOS", "ESCENARIO_PALACIO");
		sceneryAchievements.Add("LOGRO_MONOLITOS", "ESCENARIO_PALACIO");
		sceneryAchievements.Add("LOGRO_MONOLITOS_ANTANO", "ESCENARIO_PALACIO");
		sceneryAchievements.Add("LOGRO_PALACIO", "ESCENARIO_PALACIO");
		sceneryAchievements.Add("LOGRO_PUERTAS", "ESCENARIO_PALACIO");
		sceneryAchievements.Add("LOGRO_PUERTAS_ANTANO", "ESCENARIO_PALACIO");
		sceneryAchievements.Add("LOGRO_SELLO_ALQUIMICO", "ESCENARIO_PALACIO");
		sceneryAchievements.Add("LOGRO_TRONOS", "ESCENARIO_PALACIO");
		sceneryAchievements.Add("LOGRO_SOLSTICIO", "ESCENARIO_SALA_GUERRA");
		sceneryAchievements.Add("LOGRO_PLENILUNIO", "ESCENARIO_TEMPLO_REINA");
		
		// Three ids, each also keyed in sceneryAchievements.
		profileAchievements = new string[] { "LOGRO_DIALOGOS", "LOGRO_MUERTES", "LOGRO_TEXTOS" };
	}
	
	/// <summary>
	/// Serializable so Unity can edit and store the inspector arrays; parts are the names
	/// AddProgress accepts for id.
	/// </summary>
	[Serializable]
	public class Achievement {
		public string id;
		public string[] parts;
	}
}
