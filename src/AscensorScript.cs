/*
 * Drives a four-stop elevator. It restores the car's floor from saved scenery status, shows a
 * floor-selection window with timed fades, and carries the walker between floors. Update runs as a
 * state machine that checks fadeIn, fadeOut, waitingInput and active in that order, so only one
 * stage advances per frame, and all stages share the timer t. UsarAscensor starts the fade-in,
 * which ends in waitingInput; from there a floor button calls IrAPlanta, whose coroutine fades
 * out, zooms and sets active for the ride, while a click outside the window or Escape closes it
 * through CerrarInterfaz. A finished ride saves the new floor as status, and StopAscensor hands
 * control back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class AscensorScript : MonoBehaviour, IObjetoDinamico, IEventoSonido
{
    public GameObject interfaz;

    public ObjetoScript ascensor;
    public ObjetoScript reloj;

    public SpriteRenderer fondo;
    /// <summary>
    /// Opacity the black background reaches at the end of the fade-in and starts from on fade-out.
    /// </summary>
    public float fondoAlpha;

    public tk2dBaseSprite marco;

    public GameObject botones;
    public GameObject botonCripta;

    public LumenicoScript lumenico;

    /// <summary>
    /// Local position of the car at each floor, indexed 0 to 3 like currentFloor; sorting holds the
    /// sprite sorting order for the same indices.
    /// </summary>
    public Vector2[] posiciones;
    public int[] sorting;

    /// <summary>
    /// Transitions flagged active for each floor reached during a ride, indexed by that floor; one
    /// array is for going up and one for going down.
    /// </summary>
    public TransicionEscenario[] transicionesSubida;
    public TransicionEscenario[] transicionesBajada;

    /// <summary>
    /// Ride length bounds: a one-floor trip takes minDuration and a three-floor trip takes
    /// maxDuration.
    /// </summary>
    public float minDuration;
    public float maxDuration;

    private bool active;

    private bool fadeIn;
    private bool fadeOut;
    private bool waitingInput;
    /// <summary>
    /// True when the window closes without a ride, so the end of the fade-out restores navigation
    /// and frees the elevator object; false after a floor choice, because StopAscensor does that
    /// later.
    /// </summary>
    private bool exit;

    private float duration;
    /// <summary>
    /// Seconds elapsed in the current stage; reset to zero whenever fadeIn, fadeOut or active
    /// starts.
    /// </summary>
    private float t;
    private Vector2 pos;
    /// <summary>
    /// Walker position when the ride begins; the walker is shifted by the height between floors
    /// relative to this point rather than snapped to a floor.
    /// </summary>
    private Vector2 start;

    private int currentFloor;
    private int nextFloor;

    /// <summary>
    /// Adds default entries only when they are missing, so saved statuses are kept; the elevator
    /// starts with an empty status and the lumenico entry starts at INICIO.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey("AscensorMarana"))
        {
            Settings.sceneryObjects.Add("AscensorMarana", new ObjetoEstado("", true));
        }

        if (!Settings.sceneryObjects.ContainsKey("Lumenico"))
        {
            Settings.sceneryObjects.Add("Lumenico", new ObjetoEstado("INICIO", true));
        }
    }

    public void Reset()
    {
        // Registrar estado del objeto
        RegisterStatus();
        reloj.RegisterStatus();
        ascensor.RegisterStatus();

        // Inicializar variables
        active = false;
        fadeIn = false;
        fadeOut = false;
        waitingInput = false;
        exit = false;

        // Añade la acción "usar" al ascensor
        ascensor.objetoEscenarioScript.AddAction("usar");

        // Maps the saved status to a floor: SOTANO 0, ABAJO 1, ENTREPLANTA 2, ARRIBA 3. Any other
        // status, including the empty default from RegisterStatus, places the car at floor 2 and
        // removes the "usar" action added just above. These lookups rely on the entries registered
        // at the start of Reset; a missing key would throw.
        if ("SOTANO".Equals(Settings.sceneryObjects["AscensorMarana"].Status))
        {
            currentFloor = 0;
        }
        else if ("ABAJO".Equals(Settings.sceneryObjects["AscensorMarana"].Status))
        {
            currentFloor = 1;
        }
        else if ("ENTREPLANTA".Equals(Settings.sceneryObjects["AscensorMarana"].Status))
        {
            currentFloor = 2;
        }
        else if ("ARRIBA".Equals(Settings.sceneryObjects["AscensorMarana"].Status))
        {
            currentFloor = 3;
        }
        else
        {
            currentFloor = 2;
            ascensor.objetoEscenarioScript.RemoveAction("usar");
        }

        // The crypt button is enabled only when Settings.mementoMori is set; otherwise both its
        // Button and its ButtonEvents are switched off.
        if (Settings.mementoMori)
        {
            AbrirCripta();
        }
        else
        {
            botonCripta.GetComponent<Button>().interactable = false;
            botonCripta.GetComponent<ButtonEvents>().active = false;
        }

        // Snaps the car, its sorting order and the clock to the stored floor with no animation;
        // the clock always shares the car's local position.
        transform.localPosition = posiciones[currentFloor];
        ascensor.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = sorting[currentFloor];
        reloj.transform.localPosition = transform.localPosition;
        ascensor.objetoEscenarioScript.SetProfundidad();
        reloj.objetoEscenarioScript.SetProfundidad();
    }

    //-----------------------------
    // Update is called once per frame
    //-----------------------------
    void Update()
    {
        // Animación de ventana --------------------------------------------------------------------------------------------------------
        if (fadeIn)
        {
            // Fade-in timeline: in the first 0.5 s the frame grows and the background darkens,
            // from 0.5 s to 1 s the labels and images fade in, and after 1 s everything is set to
            // its end state and input is enabled.
            t += Time.deltaTime;
            if (t < 0.5f)
            {
                // The frame grows in 10-unit steps up to 120 by 160 because the interpolated cell
                // count is rounded up before scaling; at t = 0.25 it is Ceil(6)*10 by Ceil(8)*10,
                // that is 60 by 80.
                marco.dimensions = new Vector2(Mathf.Ceil(Mathf.Lerp(0, 12, t / 0.5f)) * 10, Mathf.Ceil(Mathf.Lerp(0, 16, t / 0.5f)) * 10);
                fondo.color = Color.Lerp(new Color(0, 0, 0, 0), new Color(0, 0, 0, fondoAlpha), t / 0.5f);
                marco.color = new Color(1, 1, 1, t / 0.5f);
            }
            else if (t >= 0.5f && t < 1f)
            {
                marco.dimensions = new Vector2(120, 160);
                fondo.color = new Color(0, 0, 0, fondoAlpha);
                marco.color = Color.white;

                foreach (Text text in botones.GetComponentsInChildren<Text>())
                {
                    text.color = new Color(text.color.r, text.color.g, text.color.b, (t - 0.5f) / 0.5f);
                    // Every two-hex-digit group followed by '>' in the label is replaced with the
                    // current opacity written in hex, so that text fades along with the label
                    // color. At t = 0.75 the ratio is 0.5, and 0.5 * 255 = 127.5 rounds to 128,
                    // giving "80>".
                    text.text = Regex.Replace(text.text, @"[0-9a-fA-F]{2}>", Mathf.RoundToInt((t - 0.5f) / 0.5f * 255f).ToString("X2") + ">");
                }

                foreach (Image image in GetComponentsInChildren<Image>())
                {
                    // Images under this object reach only a quarter of full opacity: at t = 1 the
                    // ratio is 1 and the alpha is 0.25.
                    image.color = new Color(image.color.r, image.color.g, image.color.b, ((t - 0.5f) / 0.5f) / 4f);
                }
            }
            else
            {
                foreach (Text text in botones.GetComponentsInChildren<Text>())
                {
                    text.color = new Color(text.color.r, text.color.g, text.color.b, 1f);
                    text.text = Regex.Replace(text.text, @"[0-9a-fA-F]{2}>", "ff>");
                }

                foreach (Image image in GetComponentsInChildren<Image>())
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, 0.25f);
                }

                fadeIn = false;
                // Turning ButtonEvents.interaction on here is what lets IrAPlanta accept a floor
                // request; it stays off during both fades.
                ButtonEvents.interaction = true;

                Globals.punteroScript.SetPuntero("Puntero");

                waitingInput = true;
            }
        }

        else if (fadeOut)
        {
            // Fade-out runs the timeline in reverse: labels and images fade in the first 0.5 s,
            // then the frame shrinks and the background clears, and after 1 s the window is
            // hidden.
            t += Time.deltaTime;
            if (t < 0.5f)
            {
                foreach (Text text in botones.GetComponentsInChildren<Text>())
                {
                    text.color = new Color(text.color.r, text.color.g, text.color.b, 1f - t / 0.5f);
                    // Same hex replacement as in the fade-in, counting down: at t = 0.25, (1 -
                    // 0.5) * 255 = 127.5 rounds to 128, giving "80>".
                    text.text = Regex.Replace(text.text, @"[0-9a-fA-F]{2}>", Mathf.RoundToInt((1f - t / 0.5f) * 255f).ToString("X2") + ">");
                }

                foreach (Image image in GetComponentsInChildren<Image>())
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, 0.25f - (t / 0.5f) / 4f);
                }
            }
            else if (t >= 0.5f && t < 1f)
            {
                marco.dimensions = new Vector2(Mathf.Ceil(Mathf.Lerp(12, 0, (t - 0.5f) / 0.5f)) * 10, Mathf.Ceil(Mathf.Lerp(16, 0, (t - 0.5f) / 0.5f)) * 10);
                fondo.color = Color.Lerp(new Color(0, 0, 0, fondoAlpha), new Color(0, 0, 0, 0), (t - 0.5f) / 0.5f);
                marco.color = new Color(1, 1, 1, (t - 0.5f) / 0.5f);

                foreach (Text text in botones.GetComponentsInChildren<Text>())
                {
                    text.color = new Color(text.color.r, text.color.g, text.color.b, 0f);
                    text.text = Regex.Replace(text.text, @"[0-9a-fA-F]{2}>", "00>");
                }

                foreach (Image image in GetComponentsInChildren<Image>())
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);
                }
            }
            else
            {
                marco.dimensions = new Vector2(0, 0);
                fondo.color = new Color(0, 0, 0, 0);
                marco.color = new Color(1, 1, 1, 0f);
                fadeOut = false;
                botones.SetActive(false);
                interfaz.SetActive(false);

                // Only a plain close restores walking and frees the elevator object here; after a
                // floor choice, the ride and StopAscensor do this instead.
                if (exit)
                {
                    NavegacionScript.navigation = true;
                    InterfacesCaminanteScript.interactionLock = false;
                    ascensor.objetoEscenarioScript.doing = false;
                    ascensor.objetoEscenarioScript.ready = true;
                }
            }
        }

        // Espera input usuario --------------------------------------------------------------------------------------------------------
        else if (waitingInput)
        {
            // Ratón dentro de los límites del ascensor
            if (Globals.Get2DBounds(fondo.bounds).Contains(Globals.GetMousePosition()))
            {
                // Inside the window the normal pointer is kept, unless the pointer is already
                // playing its detect clip.
                if (!Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-detecta"))
                {
                    Globals.punteroScript.SetPuntero("Puntero");
                }
            }
            else
            {
                // Outside the window the pointer shows its close variant, and a left click there
                // closes the window; Escape closes it wherever the mouse is.
                Globals.punteroScript.SetPunteroExt("Puntero-cerrar");

                // Ha pulsado fuera del ascensor para cerrar
                if (InputManager.MouseLeftClick())
                {
                    CerrarInterfaz();
                }
            }

            if (InputManager.Escape())
            {
                CerrarInterfaz();
            }
        }

        // Ha pulsado un botón, oculta la interfaz y mueve al caminante --------------------------------------------------------------------------------------------------------
        else if (active)
        {
            // The ride interpolates the walker and the car over duration seconds; the walker keeps
            // its own x, and only its y shifts by the height between the two floors.
            t += Time.deltaTime;
            if (t < duration)
            {
                pos = Globals.caminante.transform.position;
                pos.y = Mathf.Lerp(start.y, start.y + (posiciones[nextFloor].y - posiciones[currentFloor].y), t / duration);
                Globals.caminante.transform.position = pos;

                transform.localPosition = Vector2.Lerp(posiciones[currentFloor], posiciones[nextFloor], t / duration);
                reloj.transform.localPosition = transform.localPosition;
                ascensor.objetoEscenarioScript.SetProfundidad();
                reloj.objetoEscenarioScript.SetProfundidad();

                // The sorting order follows the car as it passes floors. Every floor whose y minus
                // 0.3 is at or below the car's y is applied in array order, so the last such index
                // wins.
                for (int i = 0; i < posiciones.Length; i++)
                {
                    if (transform.localPosition.y >= posiciones[i].y - 0.3f)
                    {
                        ascensor.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = sorting[i];
                    }
                }
            }
            else
            {
                // The final frame sets exact end positions, so a large last time step cannot leave
                // the car short of the floor or past it.
                pos = Globals.caminante.transform.position;
                pos.y = start.y + (posiciones[nextFloor].y - posiciones[currentFloor].y);
                Globals.caminante.transform.position = pos;

                transform.localPosition = posiciones[nextFloor];
                reloj.transform.localPosition = transform.localPosition;
                ascensor.objetoEscenarioScript.SetProfundidad();
                reloj.objetoEscenarioScript.SetProfundidad();

                ascensor.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = sorting[nextFloor];

                active = false;
                // The new floor is saved under the same status names that Reset reads back; a
                // floor outside 0 to 3 matches no case and leaves the status unchanged.
                currentFloor = nextFloor;
                switch (currentFloor)
                {
                    case 0:
                        Settings.sceneryObjects["AscensorMarana"].SetStatus("SOTANO", true, false);
                        break;
                    case 1:
                        Settings.sceneryObjects["AscensorMarana"].SetStatus("ABAJO", true, false);
                        break;
                    case 2:
                        Settings.sceneryObjects["AscensorMarana"].SetStatus("ENTREPLANTA", true, false);
                        break;
                    case 3:
                        Settings.sceneryObjects["AscensorMarana"].SetStatus("ARRIBA", true, false);
                        break;
                }
                StartCoroutine(StopAscensor());
            }
        }
    }

    //-----------------------------
    // Muestra la interfaz del ascensor
    //-----------------------------
    public void UsarAscensor()
    {
        // Starts the fade-in from t = 0 with every label transparent and its hex groups set to
        // "00>". The label whose GameObject name equals the saved status, such as ARRIBA, is
        // tinted to mark the current floor.
        Globals.SetIdle();

        t = 0f;
        fadeIn = true;

        interfaz.SetActive(true);
        botones.SetActive(true);

        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir");

        foreach (Text text in botones.GetComponentsInChildren<Text>())
        {
            text.text = Regex.Replace(text.text, @"[0-9a-fA-F]{2}>", "00>");
            text.color = new Color(1, 1, 1, 0f);

            if (text.gameObject.name.Equals(Settings.sceneryObjects["AscensorMarana"].Status))
            {
                text.color = new Color(240f / 255f, 198f / 255f, 116f / 255f, 0f);
            }
        }
    }

    private void CerrarInterfaz()
    {
        // Closes the window without a ride. Setting exit lets the end of the fade-out restore
        // navigation, and turning interaction off makes IrAPlanta ignore button presses during the
        // fade.
        waitingInput = false;

        t = 0f;
        fadeOut = true;

        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar");

        exit = true;
        ButtonEvents.interaction = false;

        Globals.punteroScript.SetPuntero("Puntero-espera");
    }

    //-----------------------------
    // Comprueba que el valor de la planta sea distinto del parámetro donde está para que el caminante vaya o no
    // Si la llamada al metodo viene con el valor de la planta en la que se esta no hace nada
    // floor: 0 -> Sótano, 1 -> Abajo, 2 -> Entreplanta, 3 -> Arriba
    //-----------------------------
    public void IrAPlanta(int floor)
    {
        // Requests are accepted only while interaction is on, which is after the fade-in has
        // finished; a request for the current floor is ignored.
        if (ButtonEvents.interaction && floor != currentFloor)
        {
            StartCoroutine(IrAPlantaSub(floor));
        }
    }

    IEnumerator IrAPlantaSub(int floor)
    {
        // Fades the window out with exit false, zooms in, plays the sound for the distance
        // travelled and waits half a second; it then sets active so that Update drives the ride.
        Globals.punteroScript.SetPuntero("Puntero-espera");
        ButtonEvents.interaction = false;
        waitingInput = false;

        Globals.SetIdle();
        Globals.caminanteAnimator.Stop();

        t = 0f;
        // Duration grows linearly with the number of floors crossed: one floor gives minDuration,
        // two give the midpoint and three give maxDuration. With 2 and 4 seconds, going from floor
        // 0 to floor 2 takes 2 + 1 * 1 = 3 seconds.
        duration = minDuration + ((Mathf.Abs(currentFloor - floor) - 1) * ((maxDuration - minDuration) / 2f));

        fadeOut = true;

        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar");

        exit = false;

        yield return new WaitWhile(() => fadeOut == true);

        Globals.zoomScript.Zoom(0.7f, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        // The floor distance is 1 to 3 here, matching the three event names listed by
        // GetEventosSonido.
        SoundManager.PlayOneShot("event:/FX/Entorno/Ascensor_" + Mathf.Abs(currentFloor - floor));

        yield return new WaitForSeconds(0.5f);

        // start is read only after the fade and the zoom, so the ride begins from wherever the
        // walker is at that moment.
        start = Globals.caminante.transform.position;
        nextFloor = floor;

        t = 0f;
        active = true;

        // Marks the transition for each floor reached on the way, excluding the starting floor:
        // going from 1 to 3 sets transicionesSubida[2] and [3], and going from 3 to 0 sets
        // transicionesBajada[2], [1] and [0].
        if (nextFloor > currentFloor)
        {
            for (int i = currentFloor + 1; i <= nextFloor; i++)
            {
                transicionesSubida[i].active = true;
            }
        }
        else
        {
            for (int i = currentFloor - 1; i >= nextFloor; i--)
            {
                transicionesBajada[i].active = true;
            }
        }
    }

    IEnumerator StopAscensor()
    {
        // Reaching ARRIBA while the Lumenico status is still INICIO keeps the zoom and starts
        // lumenico's dialogue instead of restoring navigation. Every other arrival zooms back to 1
        // and restores navigation. In both cases the elevator object is then marked as not busy
        // and ready.
        if ("ARRIBA".Equals(Settings.sceneryObjects["AscensorMarana"].Status) && "INICIO".Equals(Settings.sceneryObjects["Lumenico"].Status))
        {
            yield return new WaitWhile(Globals.zoomScript.IsActive);

            lumenico.dialogo.RegisterStatus();

            lumenico.Talk();
        }
        else
        {
            Globals.zoomScript.Zoom(1f, 0.4f);
            yield return new WaitWhile(Globals.zoomScript.IsActive);

            NavegacionScript.navigation = true;
            InterfacesCaminanteScript.interactionLock = false;
        }

        ascensor.objetoEscenarioScript.doing = false;
        ascensor.objetoEscenarioScript.ready = true;
    }

    //-----------------------------
    // Permite acceso a los objetos de la cripta
    //-----------------------------
    public void AbrirCripta()
    {
        // Enables both the Button and its ButtonEvents; Reset calls this when Settings.mementoMori
        // is set.
        botonCripta.GetComponent<Button>().interactable = true;
        botonCripta.GetComponent<ButtonEvents>().active = true;
    }

    public string[] GetEventosSonido()
    {
        // Lists the sound events this object can play: the three ride sounds that IrAPlantaSub
        // chooses by floor distance.
        return new string[]
        {
            "event:/FX/Entorno/Ascensor_1",
            "event:/FX/Entorno/Ascensor_2",
            "event:/FX/Entorno/Ascensor_3"
        };
    }
}
