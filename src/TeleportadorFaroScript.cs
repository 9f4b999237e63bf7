/*
 * Moves the walker between two points when the teleporter is OPERATIVO. UsarSub fades in the
 * source field, fades the walker out and sets doing. Update then glides the walker's x and y from
 * posicionInicial to posicionFinal over duration seconds and clears doing on arrival. UsarSub
 * waits for that, fades the walker and the destination field back in, and releases the locks.
 */
using UnityEngine;

public class TeleportadorFaroScript : MonoBehaviour, IObjetoDinamico {

    public ObjetoScript teleportador;

    public MeshRenderer sprite;
    public MeshRenderer luz;

    /// <summary>
    /// Multiplied by the distance to give the duration, so it acts as seconds per unit: a 4-unit
    /// path takes 4 s at 1 and 8 s at 2.
    /// </summary>
    public float speed = 1f;
    public GameObject campo;
    public GameObject campoDestino;

    public Transform posicionInicial;
    public Transform posicionFinal;

    /// <summary>
    /// doing drives the glide in Update, and t counts the seconds elapsed in it.
    /// </summary>
    bool doing = false;
    Vector3 pos;
    float t = 0f;
    float duration;

    public void RegisterStatus() {

        if (!Settings.sceneryObjects.ContainsKey(teleportador.objectName)) {
            Settings.sceneryObjects.Add(teleportador.objectName, new ObjetoEstado("", false));
        }
    }

    public void Reset() {

        RegisterStatus();
        teleportador.RegisterStatus();

        // Only OPERATIVO shows the sprite and light and offers usar. Any other status hides them.
        if (Settings.sceneryObjects[teleportador.objectName].Status.Equals("OPERATIVO")) {

            teleportador.objetoEscenarioScript.AddAction("usar");
            sprite.enabled = true;
            luz.enabled = true;

        } else {

            teleportador.objetoEscenarioScript.RemoveAction("usar");
            sprite.enabled = false;
            luz.enabled = false;
        }
    }

    void Awake() {
        // Computed once, so moving the endpoints later does not change it. Equal endpoints give 0,
        // and the first glide frame snaps straight to posicionFinal.
        duration = Vector2.Distance(posicionInicial.position, posicionFinal.position) * speed;
    }

    void Update() {

        if (doing) {

            t += Time.deltaTime;
            // Only x and y are interpolated. z keeps the walker's current value.
            pos = Globals.caminante.transform.position;

            if (t < duration) {

                pos.x = Mathf.Lerp(posicionInicial.position.x, posicionFinal.position.x, t / duration);
                pos.y = Mathf.Lerp(posicionInicial.position.y, posicionFinal.position.y, t / duration);

            } else {

                // On finishing, t resets and the walker lands exactly on posicionFinal.
                t = 0.0f;
                doing = false;
                pos.x = posicionFinal.position.x;
                pos.y = posicionFinal.position.y;
            }

            Globals.caminante.transform.position = pos;
        }
    }

    public void Usar() {
        StartCoroutine(UsarSub());
    }

    /// <summary>
    /// The walker fades out and their night filter is hidden before the glide, and both are
    /// restored only after the destination field appears.
    /// </summary>
    System.Collections.IEnumerator UsarSub() {

        Globals.SetIdle();

        yield return new WaitForSeconds(0.5f);

        SoundManager.PlayOneShot("event:/FX/Entorno/LuzTeleportador", true);
        campo.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1f);

        // Play Fx TELEPORT DE SALIDA
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportOut", true);
        Globals.caminanteSprite.GetComponent<FadeOutScript>().enabled = true;
        Globals.caminanteScript.caminanteFiltroNoche.GetComponent<SpriteRenderer>().enabled = false;

        yield return new WaitForSeconds(1.5f);

        campo.GetComponent<FadeOutScript>().enabled = true;

        // Starts the Update glide from zero and waits until Update clears doing.
        t = 0f;
        doing = true;
        yield return new WaitWhile(() => doing);
        yield return new WaitForSeconds(1f);

        SoundManager.PlayOneShot("event:/FX/Entorno/LuzTeleportador", true);
        campoDestino.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1f);

        // Play Fx TELEPORT DE ENTRADA
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportIn", true);
        Globals.caminanteSprite.GetComponent<FadeInScript>().enabled = true;
        Globals.caminanteScript.caminanteFiltroNoche.GetComponent<SpriteRenderer>().enabled = true;

        yield return new WaitForSeconds(1.5f);

        campoDestino.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(1f);

        // Releases the locks held for the whole sequence.
        teleportador.objetoEscenarioScript.doing = false;
        teleportador.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        doing = false;
    }

}
