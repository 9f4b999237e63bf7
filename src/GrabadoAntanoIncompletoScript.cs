/*
 * Manages an engraving missing two pieces, numbered trozoA and trozoB, which the player inserts
 * one at a time from inventory items named TrozoGrabado plus the number. The stored status has
 * four cases: COMBINADO_CON_ITROZO with trozoA, the same with trozoB, COMPLETADO, or any other
 * value, which means neither piece has been placed. Reset maps the status to a sprite frame and to
 * the item the object accepts. UsarTrozoSub uses ObjetosScript.usingObjectWith to find which piece
 * was used and checks whether the other is already in, then either completes the engraving or
 * stores the partial state.
 */
using System.Collections;
using UnityEngine;

public class GrabadoAntanoIncompletoScript : MonoBehaviour, IObjetoDinamico {

    /// <summary>
    /// These numbers are appended to the name prefixes. For example, trozoA 3 gives the item
    /// "TrozoGrabado3" and the status "COMBINADO_CON_ITROZO3".
    /// </summary>
    public int trozoA;
    public int trozoB;
    public tk2dSprite spriteIncompleto;
    public tk2dSprite spriteA;
    public tk2dSprite spriteB;
    private ObjetoScript objetoScript;
    private tk2dSprite sprite;

    public void RegisterStatus() {

        if (objetoScript == null)
            objetoScript = GetComponent<ObjetoScript>();

        if (!Settings.sceneryObjects.ContainsKey(objetoScript.objectName))
            Settings.sceneryObjects.Add(objetoScript.objectName,
                new ObjetoEstado("", true));
    }

    public void Reset() {

        RegisterStatus();

        // The main sprite is fetched once from the object's scene element. Its frame is later
        // replaced with the frames of the helper sprites.
        if (sprite == null)
            sprite = objetoScript.objetoEscenario.GetComponent<tk2dSprite>();

        // All three helper sprites are hidden before a layout is chosen, because they are only
        // meant to be visible during the coroutine's fades.
        spriteA.GetComponent<FadeOutScript>().SetInmediate();
        spriteB.GetComponent<FadeOutScript>().SetInmediate();
        spriteIncompleto.GetComponent<FadeOutScript>().SetInmediate();

        // For example, with trozoA 3 and status COMBINADO_CON_ITROZO3, the object shows spriteB's
        // frame and accepts only the trozoB piece.
        if (("COMBINADO_CON_ITROZO" + trozoA).Equals(Settings.sceneryObjects[objetoScript.objectName].Status)) {

            sprite.SetSprite(spriteB.spriteId);
            objetoScript.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
            objetoScript.SetVisibleOnScenery(true);
            objetoScript.objetoEscenarioScript.RemoveAction("usar");
            objetoScript.objetoEscenarioScript.SetUsableWithObject("TrozoGrabado" + trozoB);

        } else if (("COMBINADO_CON_ITROZO" + trozoB).Equals(Settings.sceneryObjects[objetoScript.objectName].Status)) {

            sprite.SetSprite(spriteA.spriteId);
            objetoScript.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
            objetoScript.SetVisibleOnScenery(true);
            objetoScript.objetoEscenarioScript.RemoveAction("usar");
            objetoScript.objetoEscenarioScript.SetUsableWithObject("TrozoGrabado" + trozoA);

        } else if ("COMPLETADO".Equals(Settings.sceneryObjects[objetoScript.objectName].Status)) {

            sprite.SetSprite(spriteIncompleto.spriteId);
            objetoScript.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
            objetoScript.SetVisibleOnScenery(false);
            objetoScript.objetoEscenarioScript.AddAction("usar");
            objetoScript.objetoEscenarioScript.SetUsableWithObject(null);

        } else {

            sprite.SetSprite(spriteIncompleto.spriteId);
            objetoScript.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
            objetoScript.SetVisibleOnScenery(true);
            objetoScript.objetoEscenarioScript.RemoveAction("usar");
            // With both pieces missing it accepts the combined name. For example, trozoA 3 and
            // trozoB 5 give "TrozoGrabado3+TrozoGrabado5".
            objetoScript.objetoEscenarioScript.SetUsableWithObject("TrozoGrabado" + trozoA + "+TrozoGrabado" + trozoB);

        }
    }

    public void UsarTrozo() {
        StartCoroutine(UsarTrozoSub());
    }

    IEnumerator UsarTrozoSub() {

        Globals.SetIdleUp();

        yield return new WaitForSeconds(0.5f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");

        yield return new WaitForSeconds(1f);

        // If usingObjectWith matches neither piece, only the animation plays, and the status and
        // inventory stay as they were.
        if (("TrozoGrabado" + trozoA).Equals(ObjetosScript.usingObjectWith)) {

            // The other piece is already in, so this use completes the engraving.
            if (("COMBINADO_CON_ITROZO" + trozoB).Equals(Settings.sceneryObjects[objetoScript.objectName].Status)) {

                // The spriteA overlay takes the place of the hidden main object and then fades out
                // over about 0.6 seconds.
                spriteA.GetComponent<FadeInScript>().SetInmediate();
                spriteB.GetComponent<FadeOutScript>().SetInmediate();
                spriteIncompleto.GetComponent<FadeOutScript>().SetInmediate();
                objetoScript.SetVisibleOnScenery(false);

                spriteA.GetComponent<FadeOutScript>().enabled = true;

                yield return new WaitForSeconds(0.6f);

                Globals.SetIdleUp();

                SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

                yield return new WaitForSeconds(1f);

                // Leaves the object hidden with the incomplete frame, matching Reset's COMPLETADO
                // branch.
                sprite.SetSprite(spriteIncompleto.spriteId);
                objetoScript.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
                objetoScript.objetoEscenarioScript.AddAction("usar");
                objetoScript.objetoEscenarioScript.SetUsableWithObject(null);

                Settings.sceneryObjects[objetoScript.objectName]
                    .SetStatus("COMPLETADO", true, true);

                AchievementsManager.AddProgress("LOGRO_GRABADOS", objetoScript.objectName);

            } else {

                // This is the first piece. Both overlays are shown, only spriteA fades out, and
                // then the main object returns showing spriteB's frame.
                spriteA.GetComponent<FadeInScript>().SetInmediate();
                spriteB.GetComponent<FadeInScript>().SetInmediate();
                spriteIncompleto.GetComponent<FadeOutScript>().SetInmediate();
                objetoScript.SetVisibleOnScenery(false);

                spriteA.GetComponent<FadeOutScript>().enabled = true;

                yield return new WaitForSeconds(0.6f);

                Globals.SetIdleUp();

                SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

                yield return new WaitForSeconds(1f);

                sprite.SetSprite(spriteB.spriteId);
                objetoScript.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
                objetoScript.SetVisibleOnScenery(true);
                objetoScript.objetoEscenarioScript.RemoveAction("usar");
                objetoScript.objetoEscenarioScript.SetUsableWithObject("TrozoGrabado" + trozoB);

                // Stores that piece A is in, which Reset maps to the same frame and the same
                // accepted item.
                Settings.sceneryObjects[objetoScript.objectName]
                    .SetStatus("COMBINADO_CON_ITROZO" + trozoA, true, true);
            }

            // The piece leaves the inventory in both cases.
            Settings.inventoryObjects.Remove("TrozoGrabado" + trozoA);

        } else if (("TrozoGrabado" + trozoB).Equals(ObjetosScript.usingObjectWith)) {

            // Same as the trozoA branch with the roles of the two pieces swapped.
            if (("COMBINADO_CON_ITROZO" + trozoA).Equals(Settings.sceneryObjects[objetoScript.objectName].Status)) {

                spriteB.GetComponent<FadeInScript>().SetInmediate();
                spriteA.GetComponent<FadeOutScript>().SetInmediate();
                spriteIncompleto.GetComponent<FadeOutScript>().SetInmediate();
                objetoScript.SetVisibleOnScenery(false);

                spriteB.GetComponent<FadeOutScript>().enabled = true;

                yield return new WaitForSeconds(0.6f);

                Globals.SetIdleUp();

                SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

                yield return new WaitForSeconds(1f);

                sprite.SetSprite(spriteIncompleto.spriteId);
                objetoScript.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
                objetoScript.objetoEscenarioScript.AddAction("usar");
                objetoScript.objetoEscenarioScript.SetUsableWithObject(null);

                Settings.sceneryObjects[objetoScript.objectName]
                    .SetStatus("COMPLETADO", true, true);

                AchievementsManager.AddProgress("LOGRO_GRABADOS", objetoScript.objectName);

            } else {

                spriteB.GetComponent<FadeInScript>().SetInmediate();
                spriteA.GetComponent<FadeInScript>().SetInmediate();
                spriteIncompleto.GetComponent<FadeOutScript>().SetInmediate();
                objetoScript.SetVisibleOnScenery(false);

                spriteB.GetComponent<FadeOutScript>().enabled = true;

                yield return new WaitForSeconds(0.6f);

                Globals.SetIdleUp();

                SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
                
                yield return new WaitForSeconds(1f);

                sprite.SetSprite(spriteA.spriteId);
                objetoScript.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
                objetoScript.SetVisibleOnScenery(true);
                objetoScript.objetoEscenarioScript.RemoveAction("usar");
                objetoScript.objetoEscenarioScript.SetUsableWithObject("TrozoGrabado" + trozoA);

                Settings.sceneryObjects[objetoScript.objectName]
                    .SetStatus("COMBINADO_CON_ITROZO" + trozoB, true, true);
       
            }

            // The trozoB piece is consumed in either case.
            Settings.inventoryObjects.Remove("TrozoGrabado" + trozoB);

        }

        // Reached on every path, including when neither piece matched, so input is always
        // released.
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        objetoScript.objetoEscenarioScript.doing = false;
        objetoScript.objetoEscenarioScript.ready = true;

    }

}
