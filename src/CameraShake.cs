/*
 * Shakes the camera and plays an earthquake sound while the component is enabled. OnEnable records
 * the rest position and fades the sound in. Update jitters the camera around that position, or
 * pauses the sound, depending on game state. Disabling restores the position and fades the sound
 * out.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    [HideInInspector] public float shakeAmount;
    [HideInInspector] public float wait;
    [HideInInspector] public bool force;

    private Vector3 originalPos;
    private SoundManager.SoundEvent terremoto;

    private void Awake()
    {
        terremoto = new SoundManager.SoundEvent("all", "event:/FX/Entorno/AmbienteTerremoto", SoundManager.SoundEvent.TYPE.ENTITY, 1);
    }
    private void OnEnable()
    {
        originalPos = transform.localPosition;
        SoundManager.StartEvent(terremoto, SoundManager.SoundEvent.MODE.FADE);
    }

    private void OnDisable()
    {
        Stop();
    }

    private void Update()
    {
        // While waiting, both the position and the sound stay as OnEnable left them.
        if (wait > 0)
        {
            wait -= Time.deltaTime;
            return;
        }

        // && binds tighter than ||, so force alone turns the shake on even when paused, outside
        // navigation, or in a scene whose name starts with Marana.
        if (!TimeScript.pause && NavegacionScript.navigation && Settings.scenery != null && !Settings.scenery.StartsWith("Marana") || force)
        {
            // Aplique terremoto
            SoundManager.ResumeEvent(terremoto);
            // Actualizar pos camara
            transform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
        }
        else
        {
            // No aplicar
            SoundManager.PauseEvent(terremoto);
            transform.localPosition = originalPos;
        }
    }

    private void Stop()
    {
        // Clearing force means a later enable must set it again to bypass the state checks.
        force = false;
        SoundManager.StopEvent(terremoto, SoundManager.SoundEvent.MODE.FADE);
        transform.localPosition = originalPos;
        enabled = false;
    }
}
