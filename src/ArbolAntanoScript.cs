/*
 * Drives a tree in the Antano scenery from the game clock. Every frame it shows the ArbolAntano
 * animation frame that matches elapsed game time, starts or stops a looping 3D sound depending on
 * whether the period is "Ending", and sets both leaf particle systems for the current period. The
 * scenery and soundOffsetY it uses come from the SoundEvent3D base, and GetEventosSonido reports
 * the same event path that Awake uses.
 */
using UnityEngine;

public class ArbolAntanoScript : SoundEvent3D, IEventoSonido
{
    public override string[] GetEventosSonido()
    {
        return new string[] { "event:/FX/Escenarios/Antano/ArbolLuz_3D" };
    }

    [Header("Script config")]
    public ParticleSystem hojas1;
    [Header("Script config")]
    public ParticleSystem hojas2;
    public float radiusDawn;
    public float radiusDay;
    public float radiusDusk;
    public float radiusNight;

    private tk2dSpriteAnimator anim;
    /// <summary>
    /// Scratch handles for particle modules; writing through them changes the particle system they
    /// were read from, so they are read again for each system.
    /// </summary>
    private ParticleSystem.ShapeModule shape;
    private ParticleSystem.EmissionModule emission;

    private SoundManager.SoundEvent soundEvent;
    /// <summary>
    /// True while the sound is started, so StartEvent and StopEvent run only when the state
    /// changes.
    /// </summary>
    private bool soundOn;


    private void Awake()
    {
        anim = GetComponent<tk2dSpriteAnimator>();
        // The event is placed in the scenery's ambient sound group and positioned once here, at
        // the tree's position at wake time.
        soundEvent = new SoundManager.SoundEvent(EscenariosScript.dictionary[scenery].sonidosAmbiente, "event:/FX/Escenarios/Antano/ArbolLuz_3D", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
        SoundManager.Set3DAttributes(soundEvent, transform.position, soundOffsetY);
    }

    private void OnDisable()
    {
        // Stops only a sound that was started; clearing soundOn lets Update start it again if the
        // object is enabled again.
        if (soundEvent != null && soundOn)
        {
            soundOn = false;
            SoundManager.StopEvent(soundEvent, SoundManager.SoundEvent.MODE.FADE);
        }
    }

    private void Update()
    {
        // Frame = floor(elapsed game seconds * 4 / (duracionJuego * dayLength / 24)), so the frame
        // rises by one for each quarter of that span; for example, with a span of 100 and 30 s
        // elapsed, floor(120 / 100) = 1. Pause holds that frame until the next Update picks it
        // again.
        anim.PlayFromFrame("ArbolAntano", Mathf.FloorToInt((Settings.seconds - TimeScript.HourToGameSeconds(TimeScript.inicioJuego)) * 4 / (TimeScript.duracionJuego * (TimeScript.dayLength / 24f))));
        anim.Pause();

        if (soundEvent != null)
        {
            // The sound plays in every period except "Ending" and stops on entering it.
            if (!soundOn && !TimeScript.GetCurrentGamePeriod().Equals("Ending"))
            {
                soundOn = true;
                SoundManager.StartEvent(soundEvent, SoundManager.SoundEvent.MODE.FADE);
            }
            else if (soundOn && TimeScript.GetCurrentGamePeriod().Equals("Ending"))
            {
                soundOn = false;
                SoundManager.StopEvent(soundEvent, SoundManager.SoundEvent.MODE.FADE);
            }
        }

        // Both systems always get the same settings: emission of 10, 8, 6 and 4 per second from
        // dawn to night with the matching radius. "Ending" only turns emission off, and an unknown
        // period leaves the last settings in place.
        switch (TimeScript.GetCurrentGamePeriod())
        {
            case "GameDawn":
                emission = hojas1.emission;
                emission.enabled = true;
                emission.rateOverTime = 10;
                emission = hojas2.emission;
                emission.enabled = true;
                emission.rateOverTime = 10;
                shape = hojas1.shape;
                shape.radius = radiusDawn;
                shape = hojas2.shape;
                shape.radius = radiusDawn;
                break;
            case "GameDay":
                emission = hojas1.emission;
                emission.enabled = true;
                emission.rateOverTime = 8;
                emission = hojas2.emission;
                emission.enabled = true;
                emission.rateOverTime = 8;
                shape = hojas1.shape;
                shape.radius = radiusDay;
                shape = hojas2.shape;
                shape.radius = radiusDay;
                break;
            case "GameDusk":
                emission = hojas1.emission;
                emission.enabled = true;
                emission.rateOverTime = 6;
                emission = hojas2.emission;
                emission.enabled = true;
                emission.rateOverTime = 6;
                shape = hojas1.shape;
                shape.radius = radiusDusk;
                shape = hojas2.shape;
                shape.radius = radiusDusk;
                break;
            case "GameNight":
                emission = hojas1.emission;
                emission.enabled = true;
                emission.rateOverTime = 4;
                emission = hojas2.emission;
                emission.enabled = true;
                emission.rateOverTime = 4;
                shape = hojas1.shape;
                shape.radius = radiusNight;
                shape = hojas2.shape;
                shape.radius = radiusNight;
                break;
            case "Ending":
                emission = hojas1.emission;
                emission.enabled = false;
                emission = hojas2.emission;
                emission.enabled = false;
                break;
            default:
                break;
        }
    }
}
