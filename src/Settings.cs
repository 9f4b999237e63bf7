/*
 * Holds the game's profile data and the state of the running game in static fields, and moves that
 * data between memory and two binary files. Init must run first: it builds a fallback profile,
 * reads savedgames.dat into serializableSettings (profiles with their saved games and autosave
 * slot), and reads sceneries.dat into per-scenery point lists. NewGame, LoadGame and MementoMori
 * rebuild the live fields and scene objects. SaveGame copies those fields into a GameState on the
 * current profile and rewrites the whole profile file. The achievement, volume and darkness
 * setters write to the current profile, and store nothing there when no profile is selected.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Globalization;

public class Settings {
	// Games stored data
	public static SerializableSettings serializableSettings;
	/// <summary>
	/// Keyed by scenery id; it is kept apart from profiles and persisted on its own through
	/// sceneries.dat.
	/// </summary>
	public static Dictionary<string, List<SerializableSettings.Vector3>> sceneriesData;

	// Store game state
	public static float seconds;
	public static bool meditation;
	/// <summary>
	/// These flags come from DevController on a new game and from the GameState on load; memento
	/// also shows or hides the clock bar.
	/// </summary>
	public static bool memento;
	public static bool mementoMori;
	/// <summary>
	/// Count per essence name, kept at most 99 by AddEssence, except the two Renovacion kinds,
	/// which are pinned to 1.
	/// </summary>
	public static Dictionary<string, int> essences;
	public static Dictionary<string, string> formulas;

	public static List<string> forgedObjects; // by formulas
	public static List<string> inventoryObjects; // Not by formulas, only by InteraccionInventario

	public static Dictionary<string, int> vaultObjects;
	public static string scenery;
	/// <summary>
	/// The three state dictionaries are cloned entry by entry on save and on load, so live play
	/// never edits a stored GameState.
	/// </summary>
	public static Dictionary<string, ObjetoEstado> sceneryObjects;
	public static Dictionary<string, PersonajeEstado> characters;
	public static Dictionary<string, EsenciaEstado> essenceObjects;
	public static List<string> textRefs; // Guarda las referencias ignoradas de los globos de diálogo
	public static List<SerializableSettings.Text> dialogs; // Los diálogos producidos por los globos de texto
	public static List<SerializableSettings.Text> texts; // Los diálogos examinados por el jugador para poder repasarlos

	public static List<string> achievements; // Logros obtenidos en escenarios
	/// <summary>
	/// Per-game progress for achievements not listed in profileAchievements; profile-wide ones keep
	/// their progress on the profile instead.
	/// </summary>
	public static Dictionary<string, List<string>> achievementProgress;

	/// <summary>
	/// Set to true when an achievement is newly recorded; this class never sets it back to false.
	/// </summary>
	public static bool autosave = false;

	/// <summary>
	/// Returned by GetCurrentProfile while no profile is selected, so reads work before any profile
	/// exists; it is not added to profiles.
	/// </summary>
	private static SerializableSettings.Profile defaultProfile;


	/// <summary>
	/// InitGameStore reads the file only while serializableSettings is null, so calling Init again
	/// keeps the profiles already loaded.
	/// </summary>
	public static void Init() {
		// With scenery null, the next NewGame skips resetting a previous scenery.
		scenery = null;
		defaultProfile = new SerializableSettings.Profile() {
			name = "DEFAULT",
			lang = "en",
			controller = 0,
			volFX = 1.0f,
			volMusic = 1.0f,
			volAmbient = 1.0f,
			darkness = 0.8f,
			gameStore = new Dictionary<string, SerializableSettings.GameState>(),
			textRefs = new List<string>(),
			dialogs = new List<SerializableSettings.Text>(),
			texts = new List<SerializableSettings.Text>(),
			achievements = new List<string>(),
			achievementProgress = new Dictionary<string, List<string>>()
		};
		InitGameStore();
		LoadSceneriesData();
	}

	/// <summary>
	/// The name is the dictionary key, so a name already in use makes Dictionary.Add throw before
	/// the profile is selected or saved.
	/// </summary>
	public static void CreateProfile(string name, string lang, int controller) {
		Globals.interfazNotificacionLogro.ClearNotifications();
		SerializableSettings.Profile profile = new SerializableSettings.Profile() {
			name = name,
			lang = lang,
			controller = controller,
			volFX = 1.0f,
			volMusic = 1.0f,
			volAmbient = 1.0f,
			darkness = 0.8f,
			gameStore = new Dictionary<string, SerializableSettings.GameState>(),
			textRefs = new List<string>(),
			dialogs = new List<SerializableSettings.Text>(),
			texts = new List<SerializableSettings.Text>(),
			achievements = new List<string>(),
			achievementProgress = new Dictionary<string, List<string>>()
		};

		// Only achievements listed in profileAchievements get a progress list on the profile;
		// NewGame tracks the rest per game.
		foreach (var achievement in AchievementsManager._achievements.Keys) {
			if (Array.Exists(AchievementsManager.profileAchievements, (s) => s.Equals(achievement))) {
				profile.achievementProgress.Add(achievement, new List<string>());
			}
		}

		serializableSettings.profiles.Add(name, profile);

		// The profile is selected before saving, so the file records it as current.
		SetCurrentProfile(profile);
		SaveGameStore();
	}

	public static SerializableSettings.Profile GetCurrentProfile() {
		if (serializableSettings.currentProfile == null) {
			return defaultProfile;
		} else {
			return serializableSettings.profiles[serializableSettings.currentProfile];
		}
	}

	/// <summary>
	/// Only the name is stored, and lookups go through profiles by that name, so the profile must
	/// already be in profiles.
	/// </summary>
	public static void SetCurrentProfile(SerializableSettings.Profile profile) {
		serializableSettings.currentProfile = profile.name;
		Globals.menu.GetComponent<MenuScript>().RefreshVolumes();
		Globals.menu.GetComponent<MenuScript>().RefreshDarkness();
	}

	/// <summary>
	/// Replaces every live field with empty or starting values and resets the clock, the walker
	/// position and the scenery objects.
	/// </summary>
	public static void NewGame() {
		seconds = TimeScript.HourToGameSeconds(TimeScript.inicioJuego);
		Globals.timeScript.Reset();

		essences = new Dictionary<string, int>();
		formulas = new Dictionary<string, string>();
		forgedObjects = new List<string>();
		inventoryObjects = new List<string>();
		vaultObjects = new Dictionary<string, int>();

		Globals.caminante.transform.position = Globals.caminanteScript.posicionInicial.position;

		meditation = DevController._meditation;
		memento = DevController._memento;
		mementoMori = DevController._mementoMori;
		Globals.barraOpciones.GetComponent<BarraSuperiorScript>().barraReloj.gameObject.SetActive(memento);

		textRefs = new List<string>();
		dialogs = new List<SerializableSettings.Text>();
		texts = new List<SerializableSettings.Text>();

		achievements = new List<string>();
		achievementProgress = new Dictionary<string, List<string>>();
		// This is the complement of the filter in CreateProfile: only achievements outside
		// profileAchievements get per-game progress.
		foreach (var achievement in AchievementsManager._achievements.Keys) {
			if (!Array.Exists(AchievementsManager.profileAchievements, (s) => s.Equals(achievement))) {
				achievementProgress.Add(achievement, new List<string>());
			}
		}

		// The scenery left from the previous game is reset while its key is still known, before
		// scenery is switched to the starting one.
		if (scenery != null) {
			EscenariosScript.dictionary[scenery].Reset();
		}

		scenery = Globals.escenarioInicial;

		// Dropped objects are children of Globals.objetos; removing them clears the previous
		// game's items from the world.
		foreach (Transform objeto in Globals.objetos.transform) {
			MonoBehaviour.Destroy(objeto.gameObject);
		}

		sceneryObjects = new Dictionary<string, ObjetoEstado>();

		characters = new Dictionary<string, PersonajeEstado>();

		essenceObjects = new Dictionary<string, EsenciaEstado>();

		ResetDynamicObjects();

		Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().UpdateMap();
	}

	/// <summary>
	/// The file is read only on the first call, and a missing file yields an empty store with no
	/// current profile.
	/// </summary>
	public static void InitGameStore() {
		if (serializableSettings == null) {
			string filePath = Globals.datapath + "/savedgames.dat";
			if (File.Exists(filePath)) {
				BinaryFormatter bf = new BinaryFormatter();
				FileStream file = File.Open(filePath, FileMode.Open);
				serializableSettings = (SerializableSettings)bf.Deserialize(file);
				file.Close();
			} else {
				serializableSettings = new SerializableSettings() {
					currentProfile = null,
					profiles = new Dictionary<string, SerializableSettings.Profile>()
				};
			}
		}
	}

	/// <summary>
	/// FileMode.Create truncates the file, so every call rewrites all profiles and their saved
	/// games.
	/// </summary>
	public static void SaveGameStore() {
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Open(Globals.datapath + "/savedgames.dat", FileMode.Create);
		bf.Serialize(file, serializableSettings);
		file.Close();
	}

	/// <summary>
	/// Snapshots the live state into a GameState and returns its id. A manual save goes into
	/// gameStore under that id, while an autosave replaces the profile's single autosaved slot.
	/// </summary>
	public static string SaveGame(bool auto = false) {
		// Dropped objects
		List<SerializableSettings.DroppedObject> droppedObjectList = new List<SerializableSettings.DroppedObject>();
		foreach (Transform objeto in Globals.objetos.transform) {
			var objetoScript = objeto.GetComponent<ObjetoScript>();
			droppedObjectList.Add(new SerializableSettings.DroppedObject(objetoScript.objectName, objeto.position, objetoScript.escenario, objetoScript.objetoEscenarioScript.forged));
		}

		// Time cut
		float cutSeconds = seconds;
		if (auto && seconds > TimeScript.HourToGameSeconds(TimeScript.finJuego) + TimeScript.periodoGracia) {
			cutSeconds = TimeScript.HourToGameSeconds(TimeScript.timePeriods["GameNight"].inStart);
		} else if (seconds >= TimeScript.HourToGameSeconds(TimeScript.finJuego)) {
			cutSeconds = TimeScript.HourToGameSeconds(TimeScript.finJuego);
		}

		// Game store
		var gs = new SerializableSettings.GameState {
			id = DateTime.UtcNow.ToString("yyyy-MM-ddTHH.mm.ss.fffffffK", CultureInfo.InvariantCulture),
			seconds = cutSeconds,
			caminantePosition = new SerializableSettings.Vector3(Globals.navegacionEscenarioActivo.Nearest(Globals.caminante.transform.position, Globals.navegacionEscenarioActivo.navigationPoints)),
			meditation = meditation,
			memento = memento,
			mementoMori = mementoMori,
			essences = new Dictionary<string, int>(essences),
			formulas = new Dictionary<string, string>(formulas),
			forgedObjects = new List<string>(forgedObjects),
			inventoryObjects = new List<string>(inventoryObjects),
			vaultObjects = new Dictionary<string, int>(vaultObjects),
			droppedObjects = droppedObjectList,
			scenery = scenery,
			sceneryObjects = new Dictionary<string, ObjetoEstado>(),
			characters = new Dictionary<string, PersonajeEstado>(),
			essenceObjects = new Dictionary<string, EsenciaEstado>(),
			textRefs = new List<string>(textRefs),
			dialogs = new List<SerializableSettings.Text>(),
			texts = new List<SerializableSettings.Text>(),
			achievements = new List<string>(),
			achievementProgress = new Dictionary<string, List<string>>()
		};

		// Each state object is cloned so later play does not change the snapshot.
		foreach (var objeto in sceneryObjects) {
			gs.sceneryObjects.Add(objeto.Key, objeto.Value.Clone());
		}

		foreach (var personaje in characters) {
			gs.characters.Add(personaje.Key, personaje.Value.Clone());
		}

		foreach (var esencia in essenceObjects) {
			gs.essenceObjects.Add(esencia.Key, esencia.Value.Clone());
		}

		foreach (var dialog in dialogs) {
			gs.dialogs.Add(dialog);
		}

		foreach (var text in texts) {
			gs.texts.Add(text);
		}

		foreach (var achievement in achievements) {
			gs.achievements.Add(achievement);
		}

		// Each progress list is rebuilt, so the saved lists are separate from the live ones.
		foreach (var profileAchievement in achievementProgress.Keys) {
			gs.achievementProgress.Add(profileAchievement, new List<string>());
			foreach (var sceneryAchivement in achievementProgress[profileAchievement]) {
				gs.achievementProgress[profileAchievement].Add(sceneryAchivement);
			}
		}

		// A second manual save with the same id would make Add throw; the timestamp id makes this
		// depend on two saves landing on the same instant.
		if (auto) {
			GetCurrentProfile().autosaved = gs;
		} else {
			GetCurrentProfile().gameStore.Add(gs.id, gs);
		}
		SaveGameStore();
		return gs.id;
	}

	public static void LoadGame() {
		LoadGame(GetCurrentProfile().autosaved);
	}

	public static void LoadGame(string id) {
		LoadGame(GetCurrentProfile().gameStore[id]);
	}

	/// <summary>
	/// The old scenery is reset and dropped objects are destroyed before scenery is overwritten,
	/// because Reset is looked up by the old key.
	/// </summary>
	private static void LoadGame(SerializableSettings.GameState gs) {
		if (scenery != null) {
			EscenariosScript.dictionary[scenery].Reset();
		}
		foreach (Transform objeto in Globals.objetos.transform) {
			MonoBehaviour.Destroy(objeto.gameObject);
		}

		seconds = gs.seconds;
		Globals.timeScript.Reset();
		Globals.caminante.transform.position = gs.caminantePosition.ToUnityVector3();

		meditation = gs.meditation;
		memento = gs.memento;
		mementoMori = gs.mementoMori;

		// These are copies, so the stored GameState stays unchanged and can be loaded again.
		essences = new Dictionary<string, int>(gs.essences);
		formulas = new Dictionary<string, string>(gs.formulas);
		forgedObjects = new List<string>(gs.forgedObjects);
		inventoryObjects = new List<string>(gs.inventoryObjects);
		vaultObjects = new Dictionary<string, int>(gs.vaultObjects);
		scenery = gs.scenery;
		sceneryObjects = new Dictionary<string, ObjetoEstado>();
		foreach (var objeto in gs.sceneryObjects) {
			sceneryObjects.Add(objeto.Key, objeto.Value.Clone());
		}

		characters = new Dictionary<string, PersonajeEstado>();
		foreach (var personaje in gs.characters) {
			characters.Add(personaje.Key, personaje.Value.Clone());
		}

		essenceObjects = new Dictionary<string, EsenciaEstado>();
		foreach (var esencia in gs.essenceObjects) {
			essenceObjects.Add(esencia.Key, esencia.Value.Clone());
		}

		textRefs = new List<string>(gs.textRefs);

		dialogs = new List<SerializableSettings.Text>();
		foreach (var dialog in gs.dialogs) {
			dialogs.Add(dialog);
		}

		texts = new List<SerializableSettings.Text>();
		foreach (var text in gs.texts) {
			texts.Add(text);
		}

		achievements = new List<string>();
		foreach (var achievement in gs.achievements) {
			achievements.Add(achievement);
		}

		achievementProgress = new Dictionary<string, List<string>>();
		foreach (var profileAchievement in gs.achievementProgress.Keys) {
			achievementProgress.Add(profileAchievement, new List<string>());
			foreach (var sceneryAchivement in gs.achievementProgress[profileAchievement]) {
				achievementProgress[profileAchievement].Add(sceneryAchivement);
			}
		}

		ObjetoScript objetoScript;
		// Each dropped object is rebuilt from its prefab, found by name, and parented under
		// Globals.objetos so that later saves and clears find it.
		foreach (SerializableSettings.DroppedObject droppedObject in gs.droppedObjects) {
			Transform objeto = (Transform)MonoBehaviour.Instantiate(ObjetosScript.dictionary[droppedObject.objectName].prefab, droppedObject.position.ToUnityVector3(), Quaternion.identity);
			objeto.parent = Globals.objetos.transform;
			objetoScript = objeto.GetComponent<ObjetoScript>();
			objetoScript.escenario = droppedObject.scenery;
			// Forged objects get their forged marker, effects and aura back; GloboAerostatico
			// skips levitation and the depth shifts.
			if (droppedObject.forged) {
				objetoScript.objetoEscenarioScript.forged = true;
				if (!droppedObject.objectName.Equals("GloboAerostatico")) {
					objetoScript.objetoEscenarioScript.GetComponent<ObjetoLevitacionScript>().enabled = true;
					// Example: an aura at local y 0.5 gives an offsetProfundidad of 0.35, and the
					// navigation point is lowered by the same 0.15 to stay aligned.
					objetoScript.objetoEscenarioScript.offsetProfundidad = objetoScript.objetoEscenarioScript.aura.transform.localPosition.y - 0.15f;
					var puntoNavegacion = objetoScript.objetoEscenarioScript.navigationPoint.transform.localPosition;
					puntoNavegacion.y -= 0.15f;
					objetoScript.objetoEscenarioScript.navigationPoint.transform.localPosition = puntoNavegacion;
				}
				objetoScript.objetoEscenarioScript.efectos.SetActive(true);
				objetoScript.objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("MarcadorObjetoForjado");
				objetoScript.objetoEscenarioScript.aura.SetActive(true);
				objetoScript.objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;
			}
		}

		ResetDynamicObjects();

		Globals.barraOpciones.GetComponent<BarraSuperiorScript>().barraReloj.gameObject.SetActive(memento);

		Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().UpdateMap();
	}

	/// <summary>
	/// Sends the walker back to the start and resets scenery, dropped objects and each state
	/// object, while essences, inventory, formulas and the clock are left unchanged.
	/// </summary>
	public static void MementoMori() {
		Globals.caminante.transform.position = Globals.caminanteScript.posicionInicial.position;
		if (scenery != null) {
			EscenariosScript.dictionary[scenery].Reset();
		}
		scenery = Globals.escenarioInicial;
		foreach (Transform objeto in Globals.objetos.transform) {
			MonoBehaviour.Destroy(objeto.gameObject);
		}
		foreach (var key in sceneryObjects.Keys) {
			sceneryObjects[key].MementoMori();
		}
		foreach (var key in characters.Keys) {
			characters[key].MementoMori();
		}
		foreach (var key in essenceObjects.Keys) {
			essenceObjects[key].MementoMori();
		}
		ResetDynamicObjects();
	}

	/// <summary>
	/// Removing an unknown id changes nothing, but the file is still rewritten.
	/// </summary>
	public static void DeleteGame(string id) {
		GetCurrentProfile().gameStore.Remove(id);
		SaveGameStore();
	}

	/// <summary>
	/// Each registered dynamic object records its status first and then resets its IObjetoDinamico
	/// component.
	/// </summary>
	public static void ResetDynamicObjects() {
		foreach (var objeto in EscenariosScript.objetosDinamicos) {
			objeto.RegisterStatus();
			objeto.objetoDinamico.GetComponent<IObjetoDinamico>().Reset();
		}
	}

	/// <summary>
	/// Example: 95 plus 10 gives 99. Renovacion and Renovacion_Rota become 1 whatever the amount.
	/// </summary>
	public static void AddEssence(string essence, int amount) {
		if (!essences.ContainsKey(essence)) {
			essences.Add(essence, 0);
		}
		if (essence.Equals("Renovacion") || essence.Equals("Renovacion_Rota")) {
			essences[essence] = 1;
		} else {
			essences[essence] += amount;
			if (essences[essence] > 99) {
				essences[essence] = 99;
			}
		}
	}

	/// <summary>
	/// The essence must already be a key in essences; the two Renovacion kinds keep their value.
	/// </summary>
	public static void RemoveEssence(string essence, int amount) {
		if (!essence.Equals("Renovacion") && !essence.Equals("Renovacion_Rota")) {
			essences[essence] -= amount;
		}
	}	

	/// <summary>
	/// The three volume setters always apply the value to SoundManager, but store it only when a
	/// profile is selected.
	/// </summary>
	public static void SetFXVolume(float value) {
		if (serializableSettings.currentProfile != null) {
			GetCurrentProfile().volFX = value;
		}
		SoundManager.SetFXVolume(value);
	}

	public static void SetMusicVolume(float value) {
		if (serializableSettings.currentProfile != null) {
			GetCurrentProfile().volMusic = value;
		}
		SoundManager.SetMusicVolume(value);
	}

	public static void SetAmbientVolume(float value) {
		if (serializableSettings.currentProfile != null) {
			GetCurrentProfile().volAmbient = value;
		}
		SoundManager.SetAmbientVolume(value);
	}

	/// <summary>
	/// Darkness is only stored, and only when a profile is selected.
	/// </summary>
	public static void SetDarkness(float value) {
		if (serializableSettings.currentProfile != null) {
			GetCurrentProfile().darkness = value;
		}
	}

	/// <summary>
	/// Dictionary.Add throws if the id already exists; the change reaches disk only through
	/// SaveSceneriesData.
	/// </summary>
	public static void SetSceneryData(string id, List<SerializableSettings.Vector3> data) {
		sceneriesData.Add(id, data);
	}

	/// <summary>
	/// An unknown id gets a new empty list that is not put into sceneriesData, so additions to it
	/// are not kept.
	/// </summary>
	public static List<SerializableSettings.Vector3> GetSceneryData(string id) {
		if (sceneriesData.ContainsKey(id)) {
			return sceneriesData[id];
		} else {
			return new List<SerializableSettings.Vector3>();
		}
	}

	/// <summary>
	/// A missing file leaves an empty dictionary, which SaveSceneriesData later writes out.
	/// </summary>
	public static void LoadSceneriesData() {
		string filePath = Globals.datapath + "/sceneries.dat";
		if (File.Exists(filePath)) {
			BinaryFormatter bf = new BinaryFormatter();
			FileStream file = File.Open(Globals.datapath + "/sceneries.dat", FileMode.Open);
			sceneriesData = (Dictionary<string, List<SerializableSettings.Vector3>>)bf.Deserialize(file);
			file.Close();
		} else {
			sceneriesData = new Dictionary<string, List<SerializableSettings.Vector3>>();
		}
	}

	public static void SaveSceneriesData() {
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Open(Globals.datapath + "/sceneries.dat", FileMode.Create);
		bf.Serialize(file, sceneriesData);
		file.Close();
	}

	/// <summary>
	/// Ids outside sceneryAchievements are ignored. The id is added to the profile and to this
	/// game's list, but the notification and autosave flag fire only the first time in this game,
	/// even if the profile already had it.
	/// </summary>
	public static void SaveAchievement(string id) {
		if (!AchievementsManager.sceneryAchievements.ContainsKey(id)) {
			return;
		}
		if (!GetCurrentProfile().achievements.Contains(id)) {
			GetCurrentProfile().achievements.Add(id);
		}
		if (!achievements.Contains(id)) {
			achievements.Add(id);
			Globals.interfazNotificacionLogro.AddNotification(id);
			autosave = true;
		}
	}

	/// <summary>
	/// Notifies once per profile; LOGRO_MUERTES is recorded and notified but does not set the
	/// autosave flag.
	/// </summary>
	public static void SaveProfileAchievement(string id) {
		if (!AchievementsManager.sceneryAchievements.ContainsKey(id)) {
			return;
		}
		if (!GetCurrentProfile().achievements.Contains(id)) {
			GetCurrentProfile().achievements.Add(id);
			Globals.interfazNotificacionLogro.AddNotification(id);
			if (!id.Equals("LOGRO_MUERTES")) {
				autosave = true;
			}
		}
	}
}
