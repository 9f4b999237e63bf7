/*
 * Runs the main menu as a set of panels in menus, with the static interaction flag gating every
 * input. A panel change runs in a fixed order. ChangeMenu starts a fade-out, AnimateMenu is
 * invoked after fadeTime to play the transition clip and scroll the stars, ShowCurrentMenu is
 * invoked when the clip ends to swap panels and fade in, and InteractionOn restores input after
 * the fade. Update does the per-frame work of the fades and of the endless scroll of the two star
 * layers. The remaining methods cover the intro logo, starting, loading, continuing or quitting
 * the game, the death screen, and the volume, darkness and language settings.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using tk2dRuntime.TileMap;
using FMODUnity;

public class MenuScript : MonoBehaviour {

    /// <summary>
    /// Index in menus of the panel Muerte opens.
    /// </summary>
    public static readonly int MENU_MUERTE = 5;
    /// <summary>
    /// Static, so it stays set for later instances; once true, Init skips the logo sequence and
    /// goes straight to StartMenu.
    /// </summary>
    public static bool initialized = false;
    public static bool interaction = false;
    public static bool mouseOverButton = false;
    /// <summary>
    /// ChangeMenu resets this to -1 during a transition and MenuGroup.On sets it again when a panel
    /// is shown.
    /// </summary>
    public static int currentButton = -1;

    public GameObject logoSolmeTo;
    public GameObject mensajeAdvertencia;
    public GameObject fondo;
    public GameObject fondoEstrellas;
    public GameObject fondoEstrellasAux;
    public MenuText fraseInicial;
    public MenuText fraseContinuar;
    public MenuText fraseMuerte;
    public tk2dSprite sprite;
    public tk2dSpriteAnimator animator;
    public float speed;
    public MenuSlider sliderFX;
    public MenuSlider sliderMusic;
    public MenuSlider sliderDarkness;
    public Text textFX;
    public Text textMusic;
    public Text textDarkness;
    public RawImage imageDarkness;
    /// <summary>
    /// Indexed by currentMenu; each group's own index field, not its array position, decides the
    /// transition direction in ChangeMenu.
    /// </summary>
    public MenuGroup[] menus;
    public float fadeTime;

	private int currentMenu;
    private string currentAnimation;
	/// <summary>
	/// When true the star layers move toward lower local y and the back sound plays; when false
	/// they move up and the forward sound plays.
	/// </summary>
	private bool up;
    private bool animate;
    private bool fadeIn;
    private bool fadeOut;
    /// <summary>
    /// Seconds elapsed in the current fade, shared by fade-in and fade-out, and reset in Update
    /// once it exceeds fadeTime.
    /// </summary>
    private float t;
    private float alpha;
    /// <summary>
    /// Vertical gap between the two star layers; a layer wraps by this distance to keep the scroll
    /// seamless.
    /// </summary>
    private Vector3 height = new Vector3(0, 3, 0);
    private Vector3 posFondoInicio;
	private Vector3 posFondo;
	private Vector3 posFondoAux;
    private string currentGame;

    void Awake()
    {
        interaction = false;
        // Captured once, before Init or Muerte move the layers, as the reference for resetting and
        // wrapping them.
        posFondoInicio = this.fondoEstrellas.transform.localPosition;
    }

    // Use this for initialization
    void Start () {
        this.RefreshVolumes();
        this.RefreshDarkness();
    }

    public void Init() {
        // The main layer goes to the start position and the auxiliary layer one height below it,
        // and both are copied into the working positions that Update scrolls.
        this.fondoEstrellas.transform.localPosition = this.posFondoInicio;
        this.fondoEstrellas.GetComponent<EstrellasScript>().FadeInStars();
        this.fondoEstrellasAux.transform.localPosition = this.posFondoInicio - this.height;
        this.fondoEstrellasAux.GetComponent<EstrellasScript>().FadeInStars();
        this.posFondo = this.fondoEstrellas.transform.localPosition;
        this.posFondoAux = this.fondoEstrellasAux.transform.localPosition;
        // Init shows menu 0, the profile panel, unless StartMenu switches to menu 1; the logo only
        // plays while the static initialized flag is still false.
        this.currentMenu = 0;
        if (MenuScript.initialized) {
            StartCoroutine(StartMenu());
        } else {
            StartCoroutine(InitSub());
        }
    }

    IEnumerator InitSub() {
        // The pointer is hidden during the logo: 1 s of music, 3 s of logo, 1 s for its fade-out,
        // then the menu.
        Globals.punteroScript.SetVisible(false);
        Globals.environmentSoundManager.SetMusicEvents("Menu/Musica");
        yield return new WaitForSeconds(1.0f);
        
        this.logoSolmeTo.SetActive(true);
        yield return new WaitForSeconds(3.0f);
        this.logoSolmeTo.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(1.0f);
        this.logoSolmeTo.SetActive(false);
        Globals.punteroScript.SetVisible(true);

        MenuScript.initialized = true;
        StartCoroutine(StartMenu());
    }

    IEnumerator StartMenu()
    {
        Globals.environmentSoundManager.SetMusicEvents("Menu/Musica");
        // With a profile, menu 1 is reached through a scrolling transition; without one, the intro
        // clip plays in place and menu 0 is shown.
        if (Settings.serializableSettings.currentProfile != null) {
            ShowMenuGame();
        } else {
            ShowMenuProfile();
        }
        yield return new WaitForSeconds(1.0f);
        Globals.caminanteSprite.SetActive(true);
        Globals.interfazMeditacion.SetActive(true);
        Globals.fondos.SetActive(true);
        Globals.filtros.SetActive(true);
    }

    void Update () {

        // While input is locked the pointer shows the wait clip; once unlocked it is reset only if
        // it still shows that clip, so a hover pointer set by a button is not overwritten.
        if (!MenuScript.interaction) {
           Globals.punteroScript.SetPuntero("Puntero-espera"); 
        } else {
            if (Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-espera")) {
                Globals.punteroScript.SetPuntero("Puntero");
            }
        }

        // This check runs before the fade step, so the frame where t passes fadeTime still applies
        // the clamped final alpha, and the next frame clears both flags.
        if (this.t > this.fadeTime) {
            this.fadeIn = false;
            this.fadeOut = false;
            this.t = 0;
        }
            
        if (this.fadeIn) {
            this.t = this.t + Time.deltaTime;
            this.alpha = Mathf.Clamp01(this.t / this.fadeTime);
            foreach(Text text in GetComponentsInChildren<Text>(true)) {
                text.color = new Color(text.color.r, text.color.g, text.color.b, this.alpha);
                // Every two hex digits followed by '>' are replaced with the current alpha in hex,
                // e.g. alpha 1 gives 255 and "FF>", so such values in the string follow the fade.
                text.text = Regex.Replace(text.text, "[0-9a-fA-F]{2}>", (Mathf.RoundToInt(this.alpha*255)).ToString("X2") + ">");
            }

            foreach(Image image in GetComponentsInChildren<Image>(true)) {
                // Slider handles reach full alpha, while other Images stop at alpha/8, i.e. 0.125:
                // the same resting level MenuEvents and MenuSlider restore on pointer exit.
                if (image.gameObject.name.Equals("SliderHandle")) {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, this.alpha);
                } else {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, this.alpha/8f);
                }
            }

            foreach(RawImage image in GetComponentsInChildren<RawImage>(true)) {
                if (image.gameObject.name.Equals("Darkness")) {
                    // The Darkness overlay fades toward the profile's darkness value instead of
                    // toward 1.
                    image.color = new Color(image.color.r, image.color.g, image.color.b, this.alpha * Settings.GetCurrentProfile().darkness);
                } else {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, this.alpha);
                }
            }
        } else if (this.fadeOut) {
            this.t = this.t + Time.deltaTime;
            this.alpha = Mathf.Clamp01(1 - this.t / this.fadeTime);
            foreach(Text text in GetComponentsInChildren<Text>(true)) {
                text.color = new Color(text.color.r, text.color.g, text.color.b, this.alpha);
                text.text = Regex.Replace(text.text, "[0-9a-fA-F]{2}>", (Mathf.RoundToInt(this.alpha*255)).ToString("X2") + ">");
            }

            foreach(Image image in GetComponentsInChildren<Image>(true)) {
                if (image.gameObject.name.Equals("SliderHandle")) {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, this.alpha);
                } else {
                    // Other Images fall linearly from 0.125, mirroring the fade-in cap.
                    image.color = new Color(image.color.r, image.color.g, image.color.b, 0.125f - (this.t / this.fadeTime)/8f);
                }
            }

            foreach(RawImage image in GetComponentsInChildren<RawImage>(true)) {
                if (image.gameObject.name.Equals("Darkness")) {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, this.alpha * Settings.GetCurrentProfile().darkness);
                } else {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, this.alpha);
                }
            }
        }

        if (this.animate) {
			if(this.up) {
				this.posFondo.y = this.posFondo.y - (Time.deltaTime * this.speed);
				this.posFondoAux.y = this.posFondoAux.y - (Time.deltaTime * this.speed);
				
				// Example with start y 0 and height 3: the layers begin at 0 and -3, and a layer
				// that reaches -3 is placed 3 above the other, so the two always stay 3 apart.
				if(this.posFondo.y <= this.posFondoInicio.y - this.height.y) {
					this.posFondo = this.posFondoAux + this.height;
				} else if(this.posFondoAux.y <= this.posFondoInicio.y - this.height.y) {
					this.posFondoAux = this.posFondo + this.height;
				}
			} else {
				this.posFondo.y = this.posFondo.y + (Time.deltaTime * this.speed);
				this.posFondoAux.y = this.posFondoAux.y + (Time.deltaTime * this.speed);

				// Upward mirror of the wrap: a layer that reaches start+3 is placed 3 below the
				// other.
				if(this.posFondo.y >= this.posFondoInicio.y + this.height.y) {
					this.posFondo = this.posFondoAux - this.height;
				} else if(this.posFondoAux.y >= this.posFondoInicio.y + this.height.y) {
					this.posFondoAux = this.posFondo - this.height;
				}
			}

			this.fondoEstrellas.transform.localPosition = this.posFondo;
			this.fondoEstrellasAux.transform.localPosition = this.posFondoAux;
		}
	}

    public void Salir() {
        // Clearing interaction first makes clicks during the exit, including a second Salir, do
        // nothing.
        if (interaction) {
            interaction = false;
            StartCoroutine(SalirSub());
        }
    }

    IEnumerator SalirSub() {
        this.fadeIn = false;
        this.fadeOut = true;
        yield return new WaitForSeconds(this.fadeTime);
        // Once the UI has faded, a black filter on the Menu sorting layer starts transparent and
        // fades in while the exit clip plays.
        Globals.filtroNegro.GetComponent<MeshRenderer>().sortingLayerName = "Menu";
        Globals.filtroNegro.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuBack");

        this.animate = true;
        this.up = true;
        tk2dSpriteAnimationClip clip = this.animator.GetClipByName("MenuPpal_Menu_Salir");
        this.animator.Play(clip);
        // The wait is the clip length, frames divided by fps; e.g. 30 frames at 15 fps is 2 s
        // before the application quits.
        yield return new WaitForSeconds(clip.frames.Length/clip.fps);
        this.animate = false;
        Application.Quit();
    }

    private void ShowMenuProfile() {
        interaction = false;
        // The intro clip plays without setting animate, so the stars stay still; ShowCurrentMenu
        // is called by name when the clip ends, so renaming that method breaks this call.
        this.currentAnimation = "MenuPpal_Menu_Inicio";
        SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuForward");
        tk2dSpriteAnimationClip clip = this.animator.GetClipByName(this.currentAnimation);
        this.animator.Play(clip);
        Invoke("ShowCurrentMenu", clip.frames.Length/clip.fps);
    }

    private void ShowMenuGame() {
        interaction = false;
        this.currentAnimation = "MenuPpal_Menu_Inicio";
        this.up = false;
        this.currentMenu = 1;
        this.AnimateMenu();
    }

    public void ChangeMenu(int menuIndex) {
        if (interaction) {
            interaction = false;
            MenuScript.currentButton = -1;
            this.fadeIn = false;
            this.fadeOut = true;
            // A target with a higher group index plays its own animationIn with up false;
            // otherwise the current group's animationOut plays with up true. Example: going from
            // index 1 to index 3 uses menus[menuIndex].animationIn.
            if(this.menus[menuIndex].index > this.menus[this.currentMenu].index) {
                this.currentAnimation = this.menus[menuIndex].animationIn;
                this.up = false;
            } else {
                this.currentAnimation = this.menus[this.currentMenu].animationOut;
                this.up = true;
            }
            this.currentMenu = menuIndex;
            // Delayed by fadeTime so the fade-out finishes before the transition clip starts.
            Invoke("AnimateMenu", this.fadeTime);
        }
    }

    private void ShowCurrentMenu() {
        this.animate = false;
        // Every group is hidden first, so only the target ends up active; turning it on re-runs
        // OnEnable on its MenuText and MenuEvents children and lets On pick the focused button.
        foreach(MenuGroup group in this.menus) {
            group.Off();
        }
        this.menus[this.currentMenu].On();
        this.fadeIn = true;
        this.fadeOut = false;
        // The extra 0.1 s lets Update finish the fade before input returns.
        Invoke("InteractionOn", this.fadeTime + 0.1f);
    }

    void InteractionOn() {
        MenuScript.interaction = true;
    }

    void AnimateMenu() {
        if(this.up) {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuBack");
        } else {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuForward");
        }
        this.animate = true;
        tk2dSpriteAnimationClip clip = this.animator.GetClipByName(this.currentAnimation);
        this.animator.Play(clip);
        // ShowCurrentMenu runs when the clip ends, its frame count divided by its fps.
        Invoke("ShowCurrentMenu", clip.frames.Length/clip.fps);
    }

    public void NuevaPartida() {
        if (interaction) {
            if (Settings.GetCurrentProfile().autosaved == null) {
                this.ChangeMenu(4);
            } else {
                this.ChangeMenu(7);
            }
        }
    }

    public void ComenzarPartida() {
        if (interaction) {
            interaction = false;
            StartCoroutine(ComenzarPartidaSub());
        }
    }
    
    public void CargarPartida() {
        if (interaction) {
            interaction = false;
            StartCoroutine(CargarPartidaSub(this.currentGame));
        }
    }

    /// <summary>
    /// Stores the chosen save id and opens menu 9; the parameterless CargarPartida later loads
    /// currentGame.
    /// </summary>
    public void CargarPartida(string id) {
        this.currentGame = id;
        this.ChangeMenu(9);
    }

    public void ContinuarPartida() {
        if (interaction) {
            // A running game is resumed by just closing the menu; otherwise currentGame is cleared
            // so CargarPartidaSub picks the newest save, reached through menu 6.
            if (Globals.gameStarted) {
                interaction = false;
                StartCoroutine(ContinuarPartidaSub());
            } else {
                this.currentGame = null;
                this.ChangeMenu(6); //Carga última partida
            }
        }
    }

    IEnumerator ComenzarPartidaSub() {
        this.fadeIn = false;
        this.fadeOut = true;
        yield return new WaitForSeconds(this.fadeTime);
        // True means more intro lines remain: the same panel is shown again so its MenuText
        // re-reads the next line on enable. The game starts only after the last line.
        if (this.fraseInicial.NextText()) {
            yield return new WaitForSeconds(0.1f);
            ShowCurrentMenu();
        } else {
            Globals.caminanteAnimator.Play("SleepBreathing");
            Globals.escenarios.SetActive(true);
            Globals.objetos.SetActive(true);
            yield return new WaitForEndOfFrame();
            Settings.NewGame();
            Globals.newGame = true;
            EscenariosScript.dictionary[Settings.scenery].Init();
            this.GetComponent<PosicionamientoInventarioScript>().SetPosition();
            SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuForward");

            this.animate = true;
            this.up = false;
            tk2dSpriteAnimationClip clip = this.animator.GetClipByName("MenuPpal_Inicio_Partida");
            this.animator.Play(clip);
            // The waits add up to the clip length. With a 3 s clip there are 0.75 s to the
            // explosion sound, 3 - 1.75 = 1.25 s to the fades, then 1 s, ending as the clip does.
            yield return new WaitForSeconds(0.75f);
            SoundManager.ModeMenu(false);
            SoundManager.PlayOneShot("event:/FX/Interfaz/Titulos/Explosion");
            yield return new WaitForSeconds(clip.frames.Length/clip.fps - 1.75f);
            this.fondo.GetComponent<FadeOutScript>().enabled = true;
            this.fondoEstrellas.GetComponent<EstrellasScript>().FadeOutStars();
            this.fondoEstrellasAux.GetComponent<EstrellasScript>().FadeOutStars();
            yield return new WaitForSeconds(1.0f);
            this.animate = false;
            Globals.caminanteScript.Init();
            this.gameObject.SetActive(false);
        }
    }

    IEnumerator CargarPartidaSub(string id) {
        this.fadeIn = false;
        this.fadeOut = true;
        yield return new WaitForSeconds(this.fadeTime);
        if (this.fraseContinuar.NextText()) {
            yield return new WaitForSeconds(0.1f);
            ShowCurrentMenu();
        } else {
            Globals.caminanteAnimator.Play("Seated");
            Globals.escenarios.SetActive(true);
            Globals.objetos.SetActive(true);
            yield return new WaitForEndOfFrame();
            // An explicit id equal to the autosave's id loads through the no-argument LoadGame;
            // any other id loads that store entry.
            if (id != null) {
                if (id.Equals(Settings.GetCurrentProfile().autosaved.id)) {
                    Settings.LoadGame();
                } else { 
                    Settings.LoadGame(id);
                }
            } else {
                // With no id, the store keys are sorted descending and the largest is compared
                // with the autosave id; an empty store or a larger autosave id loads the autosave.
                // Example: keys "b" and "a" with autosave "c" load the autosave, while with
                // autosave "a" key "b" is loaded.
                System.Collections.Generic.List<string> sortedKeys = new System.Collections.Generic.List<string>(Settings.GetCurrentProfile().gameStore.Keys);
                sortedKeys.Sort(); sortedKeys.Reverse();
                if (sortedKeys.Count == 0 || Settings.GetCurrentProfile().autosaved.id.CompareTo(sortedKeys[0]) > 0) {
                    Settings.LoadGame();
                } else {
                    Settings.LoadGame(sortedKeys[0]);
                }
            }
            Globals.newGame = false;
            EscenariosScript.dictionary[Settings.scenery].Init();
            this.GetComponent<PosicionamientoInventarioScript>().SetPosition();
            SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuBack");

            this.animate = true;
            this.up = true;
            tk2dSpriteAnimationClip clip = this.animator.GetClipByName("MenuPpal_Menu_Salir");
            this.animator.Play(clip);
            // The background fades start only 0.2 s into the exit clip, and animate stays on for 1
            // s more so the stars keep scrolling during the fade.
            yield return new WaitForSeconds(0.2f);
            SoundManager.ModeMenu(false);
            this.fondo.GetComponent<FadeOutScript>().enabled = true;
            this.fondoEstrellas.GetComponent<EstrellasScript>().FadeOutStars();
            this.fondoEstrellasAux.GetComponent<EstrellasScript>().FadeOutStars();
            yield return new WaitForSeconds(1.0f);
            this.animate = false;
            Globals.caminanteScript.Init();
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resumes without loading anything: the current scenery's ambient and music events replace the
    /// menu music, and Globals.caminanteScript.Init runs before the menu hides.
    /// </summary>
    IEnumerator ContinuarPartidaSub() {
        this.fadeIn = false;
        this.fadeOut = true;
        yield return new WaitForSeconds(this.fadeTime);
        Globals.newGame = false;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuBack");

        this.animate = true;
        this.up = true;
        tk2dSpriteAnimationClip clip = this.animator.GetClipByName("MenuPpal_Menu_Salir");
        this.animator.Play(clip);
        yield return new WaitForSeconds(0.2f);
        this.fondo.GetComponent<FadeOutScript>().enabled = true;
        this.fondoEstrellas.GetComponent<EstrellasScript>().FadeOutStars();
        this.fondoEstrellasAux.GetComponent<EstrellasScript>().FadeOutStars();
        SoundManager.ModeMenu(false);
        Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
        Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);
        Globals.caminanteScript.Init();
        yield return new WaitForSeconds(1.0f);
        this.animate = false;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reopens the menu after a death: the star layers reset as in Init, and the intro clip plays
    /// toward MENU_MUERTE with the stars moving up.
    /// </summary>
    public void Muerte(string textId) {
        Globals.gameStarted = false;
        this.fondoEstrellas.transform.localPosition = this.posFondoInicio;
        this.fondoEstrellas.GetComponent<EstrellasScript>().FadeInStars();
        this.fondoEstrellasAux.transform.localPosition = this.posFondoInicio - this.height;
        this.fondoEstrellasAux.GetComponent<EstrellasScript>().FadeInStars();
        this.posFondo = this.fondoEstrellas.transform.localPosition;
        this.posFondoAux = this.fondoEstrellasAux.transform.localPosition;
        Globals.environmentSoundManager.SetMusicEvents("Menu/Musica");
		interaction = false;
        // Set before the panel is enabled, so MenuText.OnEnable reads the new id.
        this.fraseMuerte.GetComponent<MenuText>().textId = textId;
        this.currentAnimation = "MenuPpal_Menu_Inicio";
        this.up = false;
        this.currentMenu = MenuScript.MENU_MUERTE;
        this.AnimateMenu();
    }

    public void FraseMuerteNext() {
        StartCoroutine(FraseMuerteNextSub());
    }

    IEnumerator FraseMuerteNextSub() {
        // While lines remain, fade out and re-show the death panel with the next line. After the
        // last line NextText has already reset its index to 0, and ChangeMenu(1) acts only if
        // interaction is true.
        if (this.fraseMuerte.NextText()) {
            interaction = false;
            this.fadeIn = false;
            this.fadeOut = true;
            yield return new WaitForSeconds(this.fadeTime + 0.1f);
            ShowCurrentMenu();
        } else {
            ChangeMenu(1);
        }
    }

    /// <summary>
    /// Writes the code into the profile and saves the store at once.
    /// </summary>
    public void SetLanguage(string lang) {
        Settings.GetCurrentProfile().lang = lang;
        Settings.SaveGameStore();
    }

    /// <summary>
    /// The slider's 0 to 100 range maps to 0 to 1, and the FX slider sets both FX and ambient
    /// volume; e.g. 75 gives 0.75 for each.
    /// </summary>
    public void SetVolFX() {
        this.sliderFX.SetText(this.textFX);
        Settings.SetFXVolume(this.sliderFX.value / 100f);
        Settings.SetAmbientVolume(this.sliderFX.value / 100f);
    }

    public void SetVolMusic() {
        this.sliderMusic.SetText(this.textMusic);
        Settings.SetMusicVolume(this.sliderMusic.value / 100f);
    }

    public void SetDarkness() {
        this.sliderDarkness.SetText(this.textDarkness);
        // Slider 0 to 100 maps to alpha 0.6 to 0.8: 0 gives 0.6, 50 gives 0.7 and 100 gives 0.8,
        // applied to both the preview image and Settings.
        this.imageDarkness.color = new Color(0, 0, 0, 0.6f + this.sliderDarkness.value / 500f);
        Settings.SetDarkness(0.6f + this.sliderDarkness.value / 500f);
    }

    public void SaveGameStore() {
        Settings.SaveGameStore();
    }

    public void RefreshVolumes() {
        // Without a profile the sliders show 100 and SoundManager is set to full volume directly,
        // with nothing written to Settings.
        if (Settings.serializableSettings.currentProfile == null) {
            this.sliderFX.value = 100f;
            this.sliderMusic.value = 100f;
            this.sliderFX.SetText(this.textFX);
            this.sliderMusic.SetText(this.textMusic);
            SoundManager.SetFXVolume(1f);
            SoundManager.SetMusicVolume(1f);
            SoundManager.SetAmbientVolume(1f);
        } else {
            this.sliderFX.value = Settings.GetCurrentProfile().volFX * 100f;
            this.sliderMusic.value = Settings.GetCurrentProfile().volMusic * 100f;
            this.sliderFX.SetText(this.textFX);
            this.sliderMusic.SetText(this.textMusic);
            SoundManager.SetFXVolume(Settings.GetCurrentProfile().volFX);
            SoundManager.SetMusicVolume(Settings.GetCurrentProfile().volMusic);
            // Ambient uses the profile's own volAmbient, not the FX slider it is tied to in
            // SetVolFX.
            SoundManager.SetAmbientVolume(Settings.GetCurrentProfile().volAmbient);
        }
    }

    public void RefreshDarkness() {
        if (Settings.serializableSettings.currentProfile == null) {
            this.sliderDarkness.value = 100f;
            this.sliderDarkness.SetText(this.textDarkness);
            // Alpha 0.8 is what slider 100 gives under SetDarkness's mapping.
            this.imageDarkness.color = new Color(0, 0, 0, 0.8f);
        } else {
            // Inverse of SetDarkness: darkness 0.7 gives (0.7 - 0.6) * 500 = 50.
            this.sliderDarkness.value = (Settings.GetCurrentProfile().darkness - 0.6f) * 500f;
            this.sliderDarkness.SetText(this.textDarkness);
            this.imageDarkness.color = new Color(0, 0, 0, Settings.GetCurrentProfile().darkness);
        }
    }

    public void ResetVolumes() {
        this.sliderFX.value = 100f;
        this.sliderMusic.value = 100f;
        // Going through SetVolFX and SetVolMusic also updates the labels and stores the values in
        // Settings.
        this.SetVolFX();
        this.SetVolMusic();
    }

    public void ResetDarkness() {
        this.sliderDarkness.value = 100f;
        this.SetDarkness();
    }
}
