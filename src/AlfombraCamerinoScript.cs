/*
 * Moves a flying-carpet sprite between the lower and upper dressing-room sceneries and carries the
 * walker with it. Usar starts a coroutine that plays the giving animation, fades the carpet in,
 * walks the walker to the carpet point and then sets doing, which hands the ride to Update. Update
 * moves the sprite each frame and clears doing when the ride ends, which lets the coroutine walk
 * the walker off, fade the carpet out and release the interaction lock. The two sides share doing,
 * t and currentScenery, and the ride direction comes from currentScenery, so each ride goes the
 * opposite way to the one before.
 */
using System.Collections;
using UnityEngine;

public class AlfombraCamerinoScript : MonoBehaviour
{
    public ObjetoScript alfombra;
    public float duration;
    public GameObject alfombraSprite;
    public GameObject alfombraFX;
    public GameObject alfombraAura;
    public Transform posicionAlfombra;

    /// <summary>
    /// Looping carpet sound, built in Awake, started with a fade just before the ride and stopped
    /// with a fade once the walker has left the carpet.
    /// </summary>
    private SoundManager.SoundEvent loopAlfombra;
    private bool doing;
    private Vector2 pos;
    /// <summary>
    /// Which of the two dressing-room sceneries the carpet rests at; while idle Update copies it
    /// from Settings.scenery, and at the end of a ride Update sets it to the other scenery.
    /// </summary>
    private string currentScenery;
    /// <summary>
    /// Seconds elapsed in the current ride; set to 0 before the ride starts and again when it ends.
    /// </summary>
    private float t;

    private void Awake()
    {
        loopAlfombra = new SoundManager.SoundEvent("all", "event:/FX/Objetos/AlfombraVoladora", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
    }

    private void Update()
    {
        if (doing)
        {
            // Ride upward from the lower room: the local height goes from -0.62 to 1.02 over
            // duration seconds.
            if ("Habitada/Anfiteatro/CamerinoInferior".Equals(currentScenery))
            {
                t += Time.deltaTime;
                pos = alfombraSprite.transform.localPosition;

                if (t < duration)
                {
                    // Sideways sway: x = PingPong(t / 16.5, 0.06), so x reaches 0.06 at t = 0.99 s
                    // and is back to 0 at t = 1.98 s.
                    pos.x = Mathf.PingPong(t / 16.5f, 0.06f);
                    // Example: with duration 4 and t = 2, y = -0.62 + 1.64 * 0.5 = 0.2.
                    pos.y = Mathf.Lerp(-0.62f, 1.02f, t / duration);
                }
                else
                {
                    // End of ride: clearing doing releases the coroutine's wait, the exact end
                    // height replaces the last interpolated value, and the carpet is marked as
                    // resting upstairs so the next ride goes down.
                    t = 0;
                    doing = false;
                    currentScenery = "Habitada/Anfiteatro/CamerinoSuperior";
                    pos.x = 0;
                    pos.y = 1.02f;
                }

                alfombraSprite.transform.localPosition = pos;
                // The walker is moved to posicionAlfombra's world position on every ride frame,
                // after the sprite has been moved.
                pos = posicionAlfombra.position;
                Globals.caminante.transform.position = pos;
            }
            else if ("Habitada/Anfiteatro/CamerinoSuperior".Equals(currentScenery))
            {
                t += Time.deltaTime;
                pos = alfombraSprite.transform.localPosition;

                // Same as the upward ride with the ends swapped: 1.02 down to -0.62, and the
                // carpet is then marked as resting downstairs.
                if (t < duration)
                {
                    pos.x = Mathf.PingPong(t / 16.5f, 0.06f);
                    pos.y = Mathf.Lerp(1.02f, -0.62f, t / duration);
                }
                else
                {
                    t = 0;
                    doing = false;
                    currentScenery = "Habitada/Anfiteatro/CamerinoInferior";
                    pos.x = 0;
                    pos.y = -0.62f;
                }

                alfombraSprite.transform.localPosition = pos;
                pos = posicionAlfombra.position;
                Globals.caminante.transform.position = pos;
            }
        }
        else
        {
            // Idle: when the game scenery changes to one of the two rooms, the sprite is snapped
            // to that room's resting height; the currentScenery check makes this happen once per
            // change.
            pos = alfombraSprite.transform.localPosition;

            if (!"Habitada/Anfiteatro/CamerinoInferior".Equals(currentScenery) && Settings.scenery.Equals("Habitada/Anfiteatro/CamerinoInferior"))
            {
                currentScenery = "Habitada/Anfiteatro/CamerinoInferior";
                pos.y = -0.62f;
            }
            else if (!"Habitada/Anfiteatro/CamerinoSuperior".Equals(currentScenery) && Settings.scenery.Equals("Habitada/Anfiteatro/CamerinoSuperior"))
            {
                currentScenery = "Habitada/Anfiteatro/CamerinoSuperior";
                pos.y = 1.02f;
            }

            alfombraSprite.transform.localPosition = pos;
        }
    }

    public void Usar()
    {
        StartCoroutine(UsarSub());
    }

    private IEnumerator UsarSub()
    {
        // Sequence: hand over the carpet, walk to it, ride, walk off, then take it back; each wait
        // sets the animation and fade timing.
        Globals.SetIdle();
        yield return new WaitForSeconds(0.5f);

        Globals.caminanteAnimator.Play("Giving");
        yield return new WaitForSeconds(0.75f);

        alfombraSprite.SetActive(true);
        alfombraSprite.GetComponent<FadeInScript>().enabled = true;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/CogerObjeto");
        alfombraFX.SetActive(true);
        alfombraFX.GetComponent<tk2dSpriteAnimator>().Play("EfectoDejarObjeto");
        alfombraAura.SetActive(true);
        alfombraAura.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        Globals.SetIdle();
        alfombraAura.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        alfombraFX.SetActive(false);
        alfombraAura.SetActive(false);

        // Precise auto-navigation to the carpet point; the coroutine waits until the navigation
        // code clears autoNavigation.
        NavegacionScript.objectPos = posicionAlfombra.position;
        NavegacionScript.accuracy = true;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);

        // After walking there, the walker is snapped exactly onto the carpet point before the ride
        // begins.
        pos = posicionAlfombra.position;
        Globals.caminante.transform.position = pos;
        Globals.SetIdle();
        alfombraSprite.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
        SoundManager.StartEvent(loopAlfombra, SoundManager.SoundEvent.MODE.FADE);
        yield return new WaitForSeconds(0.5f);
        // t is reset before doing is set so Update starts the ride from 0; the coroutine then
        // waits until Update ends the ride.
        t = 0;
        doing = true;
        yield return new WaitWhile(() => doing);
        yield return new WaitForSeconds(0.5f);

        // After the ride, the walker goes to the carpet object's navigation point.
        NavegacionScript.objectPos = alfombra.objetoEscenarioScript.navigationPoint.transform.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);

        SoundManager.StopEvent(loopAlfombra, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdle();
        yield return new WaitForSeconds(0.3f);
        alfombraSprite.GetComponent<tk2dSpriteAnimator>().Stop();
        alfombraAura.SetActive(true);
        alfombraAura.GetComponent<FadeInScript>().enabled = true;
        Globals.caminanteAnimator.Play("Taking");
        yield return new WaitForSeconds(0.45f);

        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/CogerObjeto");
        alfombraFX.SetActive(true);
        alfombraFX.GetComponent<tk2dSpriteAnimator>().Play("EfectoCogerObjeto");
        alfombraSprite.GetComponent<FadeOutScript>().enabled = true;
        alfombraAura.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.7f);
        alfombraFX.SetActive(false);
        alfombraAura.SetActive(false);
        alfombraSprite.SetActive(false);

        // ANIMACION FINAL COMPLETADA
        alfombra.objetoEscenarioScript.doing = false;
        // Final unlock: the scenery object is marked ready, player interaction and navigation are
        // turned back on, and doing is cleared.
        alfombra.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        doing = false;
    }
}
