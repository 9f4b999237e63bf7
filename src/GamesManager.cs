/*
 * Builds the save-game screen: a list of profiles, a list of the current profile's saved games,
 * and a detail pane showing the selected game's date, scenery name and screenshot. OnEnable
 * recreates the profile rows from Settings and then calls SetCurrentProfile. SetCurrentProfile
 * switches the active profile if needed, recreates the game rows newest first and rewires keyboard
 * navigation across every row and the delete, back and load buttons. It then selects the newest
 * game through SetCurrentGame. The rows are clones of the profile and game template objects,
 * destroyed and recreated on each rebuild, and deleting a game reruns SetCurrentProfile so the
 * lists are rebuilt.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class GamesManager : MonoBehaviour
{
  public GameObject frame;
  public GameObject dialog;
  public GameObject profile;
  public GameObject game;
  public ButtonNavigation deleteButton;
  public ButtonNavigation backButton;
  public ButtonNavigation loadButton;
  public RectTransform profileContent;
  public RectTransform gameContent;
  public RawImage image;
  public Text gameScenery;
  public Text gameDate;

  /// <summary>
  /// Rows cloned from the profile template, in Settings key order; a row's position here is its
  /// navigation index.
  /// </summary>
  private List<GameObject> profiles;
  /// <summary>
  /// Save id to row object; the ids are timestamps that also serve as row names and screenshot file
  /// names.
  /// </summary>
  private Dictionary<string, GameObject> games;
  /// <summary>
  /// Id of the highlighted game, read by LoadGame and DeleteGame.
  /// </summary>
  private string currentGame;

  /// <summary>
  /// Scratch fields reused by the loops below in place of locals.
  /// </summary>
  private ButtonNavigation nav;
  private Color color;
  private Text text;

  ////////////////////////////////////////////////////////////////////////////////////////// Initialization

  void Awake()
  {
    profiles = new List<GameObject>();
    games = new Dictionary<string, GameObject>();

    // Dialog texts are made fully opaque and its images given an alpha of .125, the same
    // translucent background that unhovered list rows use.
    foreach (Text t in dialog.GetComponentsInChildren<Text>(true))
    {
      t.color = new Color(t.color.r, t.color.g, t.color.b, 1f);
    }

    foreach (Image i in dialog.GetComponentsInChildren<Image>(true))
    {
      i.color = new Color(i.color.r, i.color.g, i.color.b, .125f);
    }
  }

  ////////////////////////////////////////////////////////////////////////////////////////// Common operations

  void OnEnable()
  {
    // Only the first enable copies the profile and started flag into the statics, so later visits
    // can restore the flag when the player returns to that profile.
    if (lastProfile == null) {
      lastProfile = Settings.GetCurrentProfile().name;
      gameStarted = Globals.gameStarted;
    }

    // Destroy takes effect only at the end of the frame, so the list is cleared explicitly to drop
    // the old references.
    foreach (GameObject g in profiles)
    {
      Destroy(g);
    }
    profiles.Clear();

    foreach (string p in Settings.serializableSettings.profiles.Keys)
    {
      GameObject g = Instantiate(profile, profile.transform.parent);
      profiles.Add(g);
      g.GetComponent<Text>().text = p;
      g.SetActive(true);
    }

    // Content height is one item per row plus 9, e.g. itemSize 10 with 3 profiles gives 39;
    // ListOptionEvents.ScrollToMe compares this height with the viewport's.
    profileContent.sizeDelta = new Vector2(0, profile.GetComponent<ListOptionEvents>().itemSize * profiles.Count + 9);

    SetCurrentProfile(Settings.GetCurrentProfile().name, true);
  }

  public void SetCurrentProfile(GameObject profile)
  {
    SetCurrentProfile(profile.GetComponent<Text>().text, false);
  }

  private void SetCurrentProfile(string profile, bool fadeIn)
  {
    // The switch is skipped when the requested profile is already active, which is how OnEnable
    // and DeleteGame rebuild the lists in place.
    if (!profile.Equals(Settings.GetCurrentProfile().name))
    {
      
      // The started flag comes back only for the profile that was current when the screen first
      // opened; any other profile starts with it cleared.
      if (lastProfile.Equals(profile))
      {
        Globals.gameStarted = gameStarted;
      }
      else
      {
        Globals.gameStarted = false;
      }

      string oldLang = Settings.GetCurrentProfile().lang;
      Settings.SetCurrentProfile(Settings.serializableSettings.profiles[profile]);

      // Menu texts are refreshed only when the new profile's language differs from the old one.
      if (!oldLang.Equals(Settings.GetCurrentProfile().lang))
      {
        RefreshLanguage();
      }
    }

    foreach (GameObject g in games.Values)
    {
      Destroy(g);
    }
    games.Clear();

    // The autosave and stored games share one dictionary, so Dictionary.Add throws if the autosave
    // id is also a stored key.
    if (Settings.GetCurrentProfile().autosaved != null)
    {
      games.Add(Settings.GetCurrentProfile().autosaved.id, null);
    }
    foreach (string gs in Settings.GetCurrentProfile().gameStore.Keys)
    {
      games.Add(gs, null);
    }

    gameContent.sizeDelta = new Vector2(0, game.GetComponent<ListOptionEvents>().itemSize * games.Count + 9);

    // Ids use a fixed-width, year-first timestamp, so sorting the strings orders them by time and
    // Reverse puts the newest at gameSlots[0].
    List<string> gameSlots = new List<string>(games.Keys);
    gameSlots.Sort();
    gameSlots.Reverse();

    foreach (string g in gameSlots)
    {
      GameObject go = Instantiate(game, game.transform.parent);
      go.name = g;
      games[g] = go;

      // ParseExact throws a FormatException for any id not in exactly this format, which aborts
      // the rebuild.
      System.DateTime dt = System.DateTime.ParseExact(g, "yyyy-MM-ddTHH.mm.ss.fffffffK", CultureInfo.InvariantCulture);
      text = go.GetComponent<Text>();

      if (Settings.GetCurrentProfile().autosaved != null && g.Equals(Settings.GetCurrentProfile().autosaved.id))
      {
        text.text = string.Format("{0:yyyy/MM/dd HH:mm:ss} AUTO", dt);
      }
      else
      {
        text.text = string.Format("{0:yyyy/MM/dd HH:mm:ss}", dt);
      }

      go.SetActive(true);
    }

    // Navigation indices run consecutively: profiles 0..P-1, games P..P+G-1, then delete, back and
    // load. With 2 profiles and 3 games, the games get 2 to 4, and delete, back and load get 5, 6
    // and 7.
    int i = 0;
    foreach (GameObject g in profiles)
    {
      text = g.GetComponent<Text>();

      color = text.color;
      // The profile being shown is tinted and all others are reset to white, keeping their alpha.
      if (text.text == profile)
      {
        color.r = .9411765f;
        color.g = .7764706f;
        color.b = .45490196f;
      }
      else
      {
        color.r = color.g = color.b = 1;
      }
      text.color = color;

      nav = g.GetComponent<ButtonNavigation>();
      nav.index = i;
      nav.leftButton = loadButton;
      nav.rightButton = loadButton;

      // Up and down wrap around one ring of profiles followed by games. The first profile goes up
      // to the last game, or to the last profile when there are no games. The last profile goes
      // down to the first game, or to the first profile.
      if (i == 0)
      {
        if (gameSlots.Count > 0)
        {
          nav.upButton = games[gameSlots[games.Count-1]].GetComponent<ButtonNavigation>();
        }
        else
        {
          nav.upButton = profiles[profiles.Count-1].GetComponent<ButtonNavigation>();
        }
      }
      else
      {
        nav.upButton = profiles[i-1].GetComponent<ButtonNavigation>();
      }

      if (i == profiles.Count - 1)
      {
        if (gameSlots.Count > 0)
        {
          nav.downButton = games[gameSlots[0]].GetComponent<ButtonNavigation>();
        }
        else
        {
          nav.downButton = profiles[0].GetComponent<ButtonNavigation>();
        }
      }
      else
      {
        nav.downButton = profiles[i+1].GetComponent<ButtonNavigation>();
      }

      i++;
    }

    // i minus profiles.Count is this game's slot, so its neighbours are the slots one above and
    // one below. With 2 profiles, i = 3 is slot 1, linking up to slot 0 and down to slot 2. The
    // last game wraps down to the first profile.
    foreach (string g in gameSlots)
    {
      nav = games[g].GetComponent<ButtonNavigation>();
      nav.index = i;
      nav.leftButton = loadButton;
      nav.rightButton = loadButton;

      if (i == profiles.Count)
      {
        nav.upButton = profiles[profiles.Count-1].GetComponent<ButtonNavigation>();
      }
      else
      {
        nav.upButton = games[gameSlots[i-profiles.Count-1]].GetComponent<ButtonNavigation>();
      }

      if (i == profiles.Count + games.Count - 1)
      {
        nav.downButton = profiles[0].GetComponent<ButtonNavigation>();
      }
      else
      {
        nav.downButton = games[gameSlots[i-profiles.Count+1]].GetComponent<ButtonNavigation>();
      }

      i++;
    }

    // Each of the three buttons goes up to the bottom of the list and down to the first profile;
    // profiles[0] is read without a check, so at least one profile must exist.
    deleteButton.index = i;
    deleteButton.leftButton = profiles[0].GetComponent<ButtonNavigation>();
    deleteButton.rightButton = backButton;
    // Delete and load are disabled while the profile has no games.
    if (gameSlots.Count > 0)
    {
      deleteButton.upButton = games[gameSlots[games.Count-1]].GetComponent<ButtonNavigation>();
      deleteButton.GetComponent<MenuEvents>().Enable();
    }
    else
    {
      deleteButton.upButton = profiles[profiles.Count-1].GetComponent<ButtonNavigation>();
      deleteButton.GetComponent<MenuEvents>().Disable();
    }
    deleteButton.downButton = profiles[0].GetComponent<ButtonNavigation>();
    i++;

    backButton.index = i;
    backButton.leftButton = deleteButton;
    backButton.rightButton = loadButton;
    if (gameSlots.Count > 0)
    {
      backButton.upButton = games[gameSlots[games.Count-1]].GetComponent<ButtonNavigation>();
    }
    else
    {
      backButton.upButton = profiles[profiles.Count-1].GetComponent<ButtonNavigation>();
    }
    backButton.downButton = profiles[0].GetComponent<ButtonNavigation>();
    i++;

    loadButton.index = i;
    loadButton.leftButton = backButton;
    loadButton.rightButton = profiles[0].GetComponent<ButtonNavigation>();
    if (gameSlots.Count > 0)
    {
      loadButton.upButton = games[gameSlots[games.Count-1]].GetComponent<ButtonNavigation>();
      loadButton.GetComponent<MenuEvents>().Enable();
    }
    else
    {
      loadButton.upButton = profiles[profiles.Count-1].GetComponent<ButtonNavigation>();
      loadButton.GetComponent<MenuEvents>().Disable();
    }
    loadButton.downButton = profiles[0].GetComponent<ButtonNavigation>();

    // With games, the newest is selected and focus goes to load; without any, the detail pane is
    // emptied and focus goes to back.
    if (gameSlots.Count > 0)
    {
      SetCurrentGame(games[gameSlots[0]], fadeIn);
    }
    else
    {
      gameDate.text = "";
      gameScenery.text = "";
      image.texture = null;
      image.enabled = false;
      MenuScript.currentButton = backButton.index;
    }
  }

  /// <summary>
  /// Static, so the values outlive this screen being disabled; set once in OnEnable and read in
  /// SetCurrentProfile.
  /// </summary>
  public static string lastProfile;
  public static bool gameStarted;

  public void SetCurrentGame(GameObject game)
  {
    SetCurrentGame(game, false);
  }

  /// <summary>
  /// With fadeIn, each row is only whitened and its alpha is left alone; otherwise text alpha is
  /// forced to 1 and the row background to .125.
  /// </summary>
  private void SetCurrentGame(GameObject game, bool fadeIn)
  {
    currentGame = game.name;

    foreach (GameObject g in games.Values)
    {
      text = g.GetComponent<Text>();
      color = text.color;
      if (fadeIn)
      {
        color.r = color.g = color.b = 1;
        text.color = color;
      }
      else
      {
        color.r = color.g = color.b = color.a = 1;
        text.color = color;
        color.a = .125f;
        g.GetComponentInChildren<Image>().color = color;
      }
    }

    text = game.GetComponent<Text>();
    color = text.color;
    color.r = .9411765f;
    color.g = .7764706f;
    color.b = .45490196f;
    text.color = color;

    // The date shown is the row's own label, so the autosave keeps its AUTO suffix here.
    gameDate.text = text.text;

    // LoadImage replaces this size with the PNG's own; point filtering keeps pixels sharp when
    // scaled.
    Texture2D texture = new Texture2D(480, 270);
    texture.filterMode = FilterMode.Point;

    // The autosave cannot be deleted, and its screenshot is named after the profile, while a
    // stored game's screenshot is named after its id. ReadAllBytes throws if the file is missing.
    if (Settings.GetCurrentProfile().autosaved != null && game.name.Equals(Settings.GetCurrentProfile().autosaved.id))
    {
      deleteButton.GetComponent<MenuEvents>().Disable();
      gameScenery.text = Globals.GetTexts(EscenariosScript.dictionary[Settings.GetCurrentProfile().autosaved.scenery].textId)[0, 0];
      texture.LoadImage(File.ReadAllBytes(Globals.datapath + "/gameshots/" + Settings.GetCurrentProfile().name + ".png"));
    }
    else {
      deleteButton.GetComponent<MenuEvents>().Enable();
      gameScenery.text = Globals.GetTexts(EscenariosScript.dictionary[Settings.GetCurrentProfile().gameStore[game.name].scenery].textId)[0, 0];
      texture.LoadImage(File.ReadAllBytes(Globals.datapath + "/gameshots/" + game.name + ".png"));
    }
    
    image.texture = texture;
    image.enabled = true;

    MenuScript.currentButton = loadButton.index;
  }

  ////////////////////////////////////////////////////////////////////////////////////////// Language's functions

  private void RefreshLanguage()
  {
    foreach(MenuText i in GetComponentsInChildren<MenuText>())
    {
      i.Refresh();
    }
  }

  ////////////////////////////////////////////////////////////////////////////////////////// Profile functions

  public void LoadGame()
  {
    Globals.menu.GetComponent<MenuScript>().CargarPartida(currentGame);
  }

  public void DeleteGame()  //////////////////   BORRAR PARTIDA  //////////////////
  {
    HideDialog();
    // Only stored games are removed here, since delete is disabled while the autosave is selected.
    Settings.GetCurrentProfile().gameStore.Remove(currentGame);
    Settings.SaveGameStore();
    // Rebuilding with the same profile name skips the profile switch and reselects the newest
    // remaining game.
    SetCurrentProfile(Settings.GetCurrentProfile().name, false);
  }

  ////////////////////////////////////////////////////////////////////////////////////////// Dialog functions

  public void ShowDialog()
  {
    frame.SetActive(false);
    dialog.SetActive(true);
    // Focus goes to the fixed index 2 rather than to an index assigned by SetCurrentProfile.
    MenuScript.currentButton = 2;
  }

  public void HideDialog()
  {
    dialog.SetActive(false);
    frame.SetActive(true);
    MenuScript.currentButton = loadButton.index;
  }
}
