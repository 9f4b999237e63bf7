/*
 * Flies the walker on a carpet between the "Nevada/Tundra/Exterior" and "Nevada/Tundra/Islote"
 * sceneries. Usar starts UsarSub, which shows the carpet and auto-navigates the walker onto it.
 * UsarSub then sets the shared doing flag and waits for it to drop. While doing is set, Update
 * interpolates the carpet's local position over duration seconds, pins the walker to
 * posicionAlfombra and clears the flag on arrival. UsarSub then walks the walker to the object's
 * navigation point and picks the carpet up. Reset and Activar enable the carpet's collider only
 * for the persisted status "ACTIVADO".
 */
using System;
using System.Collections;
using UnityEngine;

public class AlfombraTundraScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript objetoAlfombra;
    public Transform alfombra;
    public float duration;
    public GameObject alfombraSprite, alfombraFX, alfombraAura;
    public PolygonCollider2D alfombraCollider;
    public Transform posicionAlfombra;

    /// <summary>
    /// Looping flight sound built in Awake, started with a fade once the walker is on the carpet
    /// and faded out at pick-up.
    /// </summary>
    private SoundManager.SoundEvent loopAlfombra;
    /// <summary>
    /// True only during a flight: UsarSub sets it and Update clears it when t reaches duration,
    /// which releases UsarSub's WaitWhile.
    /// </summary>
    private bool doing;
    private Vector2 pos;
    /// <summary>
    /// Which end the carpet is at; it starts null, and Update's idle branch fills it from
    /// Settings.scenery.
    /// </summary>
    private string currentScenery;
    /// <summary>
    /// Elapsed flight time in seconds, reset to 0 both before a flight starts and when it ends.
    /// </summary>
    private float t;

    /// <summary>
    /// Adds an entry only when the name is absent, so an already stored status is never
    /// overwritten; a null status is stored as "".
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(objetoAlfombra.objectName))
        {
            Settings.sceneryObjects.Add(objetoAlfombra.objectName, new ObjetoEstado(objetoAlfombra.status ?? "", objetoAlfombra.ignoreMementoMori));
        }
    }

    public void Reset()
    {
        // Registering first guarantees the dictionary lookup below finds the key; any status other
        // than exactly "ACTIVADO", including a fresh "", leaves the collider disabled.
        RegisterStatus();
        if ("ACTIVADO".Equals(Settings.sceneryObjects[objetoAlfombra.objectName].Status))
        {
            alfombraCollider.enabled = true;
        }
        else
        {
            alfombraCollider.enabled = false;
        }
    }

    private void Awake()
    {
        loopAlfombra = new SoundManager.SoundEvent("all", "event:/FX/Objetos/AlfombraVoladora", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
    }

    private void Update()
    {
        if (doing)
        {
            if ("Nevada/Tundra/Exterior".Equals(currentScenery))
            {
                // Exterior to Islote flight; with duration 2, after 1 s the ratio is 0.5, so x =
                // -0.055 + 0.5 × 2.77 = 1.33 and y = -0.055 + 0.5 × 1.7 = 0.795.
                t += Time.deltaTime;
                pos = alfombra.localPosition;

                if (t < duration)
                {
                    pos.x = Mathf.Lerp(-0.055f, 2.715f, t / duration);
                    pos.y = Mathf.Lerp(-0.055f, 1.645f, t / duration);
                }
                else
                {
                    // On the frame t reaches duration the carpet snaps exactly onto the endpoint
                    // and currentScenery flips so the next flight goes back; a duration of 0 or
                    // less finishes on the first frame.
                    t = 0f;
                    doing = false;

                    currentScenery = "Nevada/Tundra/Islote";
                    pos.x = 2.715f;
                    pos.y = 1.645f;
                }

                alfombra.localPosition = pos;

                // todo esto es durante el vuelo
                pos = posicionAlfombra.position;
                Globals.caminante.transform.position = pos;
            }
            else if ("Nevada/Tundra/Islote".Equals(currentScenery))
            {
                // Islote to Exterior flight: the same interpolation with the endpoints swapped.
                t += Time.deltaTime;
                pos = alfombra.localPosition;

                if (t < duration)
                {
                    pos.x = Mathf.Lerp(2.715f, -0.055f, t / duration);
                    pos.y = Mathf.Lerp(1.645f, -0.055f, t / duration);
                }
                else
                {
                    t = 0f;
                    doing = false;

                    currentScenery = "Nevada/Tundra/Exterior";
                    pos.x = -0.055f;
                    pos.y = -0.055f;
                }

                alfombra.localPosition = pos;

                // todo esto es durante el vuelo
                pos = posicionAlfombra.position;
                Globals.caminante.transform.position = pos;
            }
        }
        else
        {
            // es necesario porque los objetos de la baraja pueden dejar al caminante en el escenario nevada y lavolvemos a su posición
            pos = alfombra.localPosition;
            // Moves the carpet only when currentScenery disagrees with Settings.scenery; in any
            // other scenery its position is written back unchanged.
            if (!"Nevada/Tundra/Exterior".Equals(currentScenery) && Settings.scenery.Equals("Nevada/Tundra/Exterior"))
            {
                currentScenery = "Nevada/Tundra/Exterior";
                pos.x = -0.055f;
                pos.y = -0.055f;
            }
            else if (!"Nevada/Tundra/Islote".Equals(currentScenery) && Settings.scenery.Equals("Nevada/Tundra/Islote"))
            {
                currentScenery = "Nevada/Tundra/Islote";
                pos.x = 2.715f;
                pos.y = 1.645f;
            }
            alfombra.localPosition = pos;
        }     
    }

    public void Usar()
    {
        StartCoroutine(UsarSub());
    }

    private IEnumerator UsarSub()
    {
        // Timed steps that must line up with the walker's "Giving" animation before the carpet and
        // its effects fade in.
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

        // First auto-navigation: the walker walks to the carpet anchor and is then snapped exactly
        // onto it, because navigation may stop short.
        NavegacionScript.objectPos = posicionAlfombra.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true; 
        yield return new WaitWhile(() => NavegacionScript.autoNavigation); // true hasta que se junte con la alfombra
        pos = posicionAlfombra.position;
        Globals.caminante.transform.position = pos;
        Globals.SetIdle();

        alfombraSprite.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
        SoundManager.StartEvent(loopAlfombra, SoundManager.SoundEvent.MODE.FADE);

        yield return new WaitForSeconds(0.5f);
        // t is zeroed before doing is set so Update starts the interpolation from 0; the WaitWhile
        // below holds the coroutine for the whole flight.
        t = 0;
        doing = true;      
        yield return new WaitWhile(() => doing);
        yield return new WaitForSeconds(0.5f);

        // After landing, the walker walks to the scenery object's navigation point, where the
        // carpet is picked back up.
        NavegacionScript.objectPos = objetoAlfombra.objetoEscenarioScript.navigationPoint.transform.position;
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

        // sincronizar la animación con la animación del caminante
        alfombraFX.SetActive(true);
        alfombraFX.GetComponent<tk2dSpriteAnimator>().Play("EfectoCogerObjeto");
        alfombraSprite.GetComponent<FadeOutScript>().enabled = true;
        alfombraAura.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.7f);
        alfombraSprite.GetComponent<tk2dSpriteAnimator>().Stop();
        alfombraFX.SetActive(false);
        alfombraAura.SetActive(false);
        alfombraSprite.SetActive(false);

        // Se permite volver a interactuar con la alfombra y se restaura la navegación y la interfaz
        objetoAlfombra.objetoEscenarioScript.doing = false;
        objetoAlfombra.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;

        doing = false;
    }

    public void Activar()
    {
        // Persists "ACTIVADO" and enables the collider at once, giving the same result Reset would
        // give on reload.
        Settings.sceneryObjects[objetoAlfombra.objectName].SetStatus("ACTIVADO", true, true);
        alfombraCollider.enabled = true;
    }
}
