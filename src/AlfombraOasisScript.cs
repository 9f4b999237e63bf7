/*
 * Moves a flying carpet up and down between two fixed heights and carries the walker on it.
 * "Desertica/Oasis/Exterior" is at y 8.475 and "Desertica/Oasis/Islote" is at y 11.095. Usar
 * starts a coroutine that shows the carpet, walks the walker to posicionAlfombra and then sets
 * doing. While doing is true, Update animates the flight and clears doing on arrival. The
 * coroutine waits for that, then walks the walker off and puts the carpet away, so doing, t and
 * currentScenery are state shared between the two.
 */
using System.Collections;
using FMOD.Studio;
using UnityEngine;

public class AlfombraOasisScript : MonoBehaviour
{
    public ObjetoScript alfombra;
    public float duration;
    public GameObject alfombraSprite, alfombraFX, alfombraAura;
    public Transform posicionAlfombra;
    /// <summary>
    /// Built in Awake so the looping sound exists before any Usar call starts or stops it.
    /// </summary>
    SoundManager.SoundEvent loopAlfombra;
    /// <summary>
    /// UsarSub sets this to start a flight and waits on it. Update clears it when t reaches
    /// duration.
    /// </summary>
    bool doing;
    Vector2 pos;
    /// <summary>
    /// Names the endpoint the carpet is at and so picks the flight direction. It stays null until
    /// Update first matches Settings.scenery.
    /// </summary>
    string currentScenery;
    float t;

    void Awake()
    {
        loopAlfombra = new SoundManager.SoundEvent("all", "event:/FX/Objetos/AlfombraVoladora",
            SoundManager.SoundEvent.TYPE.ENTITY, 1f);
    }

    void Update()
    {
        if (doing)
        {
            // Upward flight from the Exterior height. If currentScenery matches neither name,
            // nothing moves and doing stays set.
            if ("Desertica/Oasis/Exterior".Equals(currentScenery))
            {
                t += Time.deltaTime;
                pos = (Vector2)transform.localPosition;
                if (t < duration)
                {
                    // x sways while y climbs linearly. For example, with duration 4 at t = 1, x =
                    // 6.565 + PingPong(0.0606, 0.06) ≈ 6.624 and y = Lerp(8.475, 11.095, 0.25) =
                    // 9.13.
                    pos.x = 6.565f + Mathf.PingPong(t / 16.5f, 0.06f);
                    pos.y = Mathf.Lerp(8.475f, 11.095f, t / duration);
                }
                else
                {
                    // Arrival snaps the carpet to the exact upper end, resets t and flips
                    // currentScenery so the next flight goes back down. A duration of 0 or less
                    // lands here on the first frame.
                    t = 0;
                    doing = false;
                    currentScenery = "Desertica/Oasis/Islote";
                    pos.x = 6.565f;
                    pos.y = 11.095f;
                }

                transform.localPosition = (Vector3)pos;
                // The walker is put on the posicionAlfombra anchor in world space after the carpet
                // has moved this frame, so it rides along.
                pos = (Vector2)posicionAlfombra.position;
                Globals.caminante.transform.position = (Vector3)pos;
            }
            else if ("Desertica/Oasis/Islote".Equals(currentScenery))
            {
                // Mirror of the upward case, from 11.095 down to 8.475.
                t += Time.deltaTime;
                pos = (Vector2)transform.localPosition;
                if (t < duration)
                {
                    pos.x = 6.565f + Mathf.PingPong(t / 16.5f, 0.06f);
                    pos.y = Mathf.Lerp(11.095f, 8.475f, t / duration);
                }
                else
                {
                    t = 0;
                    doing = false;
                    currentScenery = "Desertica/Oasis/Exterior";
                    pos.x = 6.565f;
                    pos.y = 8.475f;
                }

                transform.localPosition = (Vector3)pos;
                pos = (Vector2)posicionAlfombra.position;
                Globals.caminante.transform.position = (Vector3)pos;
            }
        }
        else
        {
            // While idle, only y is snapped. This happens only when Settings.scenery names the
            // endpoint that currentScenery does not, so the carpet shows at the matching height
            // after a scenery change.
            pos = (Vector2)transform.localPosition;
            if (!"Desertica/Oasis/Exterior".Equals(currentScenery) && Settings.scenery.Equals("Desertica/Oasis/Exterior"))
            {
                currentScenery = "Desertica/Oasis/Exterior";
                pos.y = 8.475f;
            }
            else if (!"Desertica/Oasis/Islote".Equals(currentScenery) && Settings.scenery.Equals("Desertica/Oasis/Islote"))
            {
                currentScenery = "Desertica/Oasis/Islote";
                pos.y = 11.095f;
            }

            transform.localPosition = (Vector3)pos;
        }
    }

    public void Usar()
    {
        StartCoroutine(UsarSub());
    }

    /// <summary>
    /// The walker must reach the carpet before doing is set. The flight must then end before the
    /// walk to the object's navigation point starts.
    /// </summary>
    IEnumerator UsarSub()
    {
        Globals.SetIdle();
        yield return new WaitForSeconds(0.5f);

        Globals.caminanteAnimator.Play("Giving");
        yield return new WaitForSeconds(0.75f);

        alfombraSprite.SetActive(true);
        alfombraSprite.GetComponent<FadeInScript>().enabled = true;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/CogerObjeto", true);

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

        NavegacionScript.objectPos = posicionAlfombra.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
        // Navigation is finished once NavegacionScript.autoNavigation is false again.
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);

        // Snaps the walker exactly onto the anchor before the flight begins.
        pos = (Vector2)posicionAlfombra.position;
        Globals.caminante.transform.position = (Vector3)pos;
        Globals.SetIdle();
        alfombraSprite.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);

        SoundManager.StartEvent(loopAlfombra, SoundManager.SoundEvent.MODE.FADE);
        yield return new WaitForSeconds(0.5f);

        // t is reset before doing is set so Update starts at the beginning of the curve.
        t = 0;
        doing = true;
        yield return new WaitWhile(() => doing);
        yield return new WaitForSeconds(0.5f);

        NavegacionScript.objectPos = alfombra.objetoEscenarioScript.navigationPoint.transform.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);

        Globals.SetIdle();
        yield return new WaitForSeconds(0.3f);

        alfombraAura.SetActive(true);
        alfombraAura.GetComponent<FadeInScript>().enabled = true;
        Globals.caminanteAnimator.Play("Taking");
        yield return new WaitForSeconds(0.45f);

        SoundManager.StopEvent(loopAlfombra, SoundManager.SoundEvent.MODE.FADE);
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/CogerObjeto", true);
        alfombraFX.SetActive(true);
        alfombraFX.GetComponent<tk2dSpriteAnimator>().Play("EfectoCogerObjeto");
        alfombraSprite.GetComponent<FadeOutScript>().enabled = true;
        alfombraAura.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.7f);

        alfombraSprite.GetComponent<tk2dSpriteAnimator>().Stop();
        alfombraFX.SetActive(false);
        alfombraAura.SetActive(false);
        alfombraSprite.SetActive(false);

        // Releases the object and the global interaction and navigation locks once the whole
        // sequence is done.
        alfombra.objetoEscenarioScript.doing = false;
        alfombra.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        doing = false;
    }
}
