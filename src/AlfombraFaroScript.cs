/*
 * Moves a carpet, with the walker on it, between two lighthouse floors: "InteriorPisoIntermedio"
 * at local y -1.78 and "InteriorPisoSuperior" at y 0.56. UsarSub runs the whole use: it sets the
 * carpet down, auto-navigates the walker onto posicionAlfombra, and sets doing. It then waits
 * while Update carries out the ride, walks back to the object's navigation point and picks the
 * carpet up. currentScenery records which end the carpet rests at. While no ride is running,
 * Update snaps the carpet to the floor named by Settings.scenery.
 */
using System.Collections;
using UnityEngine;

public class AlfombraFaroScript : MonoBehaviour
{
    public ObjetoScript alfombra;
    /// <summary>
    /// Length of one ride in seconds. Update's t runs from 0 up to this value.
    /// </summary>
    public float duration;
    public GameObject alfombraSprite;
    public GameObject alfombraFX;
    public GameObject alfombraAura;
    public Transform posicionAlfombra;
    public BoxCollider2D pathCollider;
    public MeshRenderer barandilla;
    private SoundManager.SoundEvent loopAlfombra;
    /// <summary>
    /// True only during the ride. UsarSub waits on it and Update clears it when the ride ends.
    /// </summary>
    private bool doing;
    private Vector2 pos;
    /// <summary>
    /// The floor the carpet currently rests on. Each finished ride flips it so the next ride goes
    /// the other way.
    /// </summary>
    private string currentScenery;
    private float t;

    private void Awake()
    {
        // The looping carpet sound is built once. UsarSub starts it before the ride and stops it
        // at pickup.
        loopAlfombra = new SoundManager.SoundEvent("all", "event:/FX/Objetos/AlfombraVoladora", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
    }

    private void Update()
    {
        if (doing)
        {
            // Ride upward: y lerps from -1.78 to 0.56 over duration. With duration 5 and t 2.5, y
            // is -0.61. x sways by PingPong within 0.06 of -1.05; at t=1 the argument is about
            // 0.0606, giving x ≈ -0.9906.
            if ("Rocosa/Faro/InteriorPisoIntermedio".Equals(currentScenery))
            {
                t += Time.deltaTime;
                pos = transform.localPosition;

                if (t < duration)
                {
                    pos.x = -1.05f + Mathf.PingPong(t / 16.5f, 0.06f);
                    pos.y = Mathf.Lerp(-1.78f, 0.56f, t / duration);
                }
                else
                {
                    t = 0f;
                    doing = false;
                    currentScenery = "Rocosa/Faro/InteriorPisoSuperior";
                    pos.x = -1.05f;
                    pos.y = 0.56f;
                }

                transform.localPosition = pos;

                // The walker is pinned to the carpet's anchor every frame, so it rides along.
                pos = posicionAlfombra.position;
                Globals.caminante.transform.position = pos;
            }
            else if ("Rocosa/Faro/InteriorPisoSuperior".Equals(currentScenery))
            {
                t += Time.deltaTime;
                pos = transform.localPosition;

                if (t < duration)
                {
                    pos.x = -1.05f + Mathf.PingPong(t / 16.5f, 0.06f);
                    pos.y = Mathf.Lerp(0.56f, -1.78f, t / duration);
                }
                else
                {
                    t = 0f;
                    doing = false;
                    currentScenery = "Rocosa/Faro/InteriorPisoIntermedio";
                    pos.x = -1.05f;
                    pos.y = -1.78f;
                }

                transform.localPosition = pos;
                pos = posicionAlfombra.position;
                Globals.caminante.transform.position = pos;
            }
        }
        else
        {
            // When the loaded scenery switches to one of the floors, only y snaps to that floor's
            // rest height and x is left as is. Any other scenery changes nothing.
            pos = transform.localPosition;

            if (!"Rocosa/Faro/InteriorPisoIntermedio".Equals(currentScenery) && Settings.scenery.Equals("Rocosa/Faro/InteriorPisoIntermedio"))
            {
                currentScenery = "Rocosa/Faro/InteriorPisoIntermedio";
                pos.y = -1.78f;
            }
            else if (!"Rocosa/Faro/InteriorPisoSuperior".Equals(currentScenery) && Settings.scenery.Equals("Rocosa/Faro/InteriorPisoSuperior"))
            {
                currentScenery = "Rocosa/Faro/InteriorPisoSuperior";
                pos.y = 0.56f;
            }

            transform.localPosition = pos;
        }
    }

    public void Usar()
    {
        StartCoroutine(UsarSub());
    }

    /// <summary>
    /// Each step is timed by waits, and the lock and navigation are released only at the very end.
    /// </summary>
    private IEnumerator UsarSub()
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
        // The path collider stays off from here until the walker has walked back to the navigation
        // point after the ride.
        pathCollider.enabled = false;
        NavegacionScript.objectPos = posicionAlfombra.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
        // Waits until navigation clears autoNavigation, then pins the walker exactly onto the
        // anchor.
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);
        pos = posicionAlfombra.position;
        Globals.caminante.transform.position = pos;

        Globals.SetIdle();
        alfombraSprite.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
        SoundManager.StartEvent(loopAlfombra, SoundManager.SoundEvent.MODE.FADE);
        yield return new WaitForSeconds(0.5f);

        // The railing is hidden only while the ride runs.
        barandilla.enabled = false;
        t = 0f;
        doing = true;
        // Update performs the ride; this resumes once Update sets doing to false.
        yield return new WaitWhile(() => doing);
        barandilla.enabled = true;
        yield return new WaitForSeconds(0.5f);

        NavegacionScript.objectPos = alfombra.objetoEscenarioScript.navigationPoint.transform.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);
        pathCollider.enabled = true;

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
        alfombra.objetoEscenarioScript.doing = false;
        alfombra.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        doing = false;
    }
}
