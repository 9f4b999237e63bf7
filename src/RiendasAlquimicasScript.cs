/*
 * Runs the cart reins, saved under riendas.objectName. "CORTADAS" shows the cut pieces, removes
 * the usable object and enlarges the collider. Any other status shows the intact reins, usable
 * with "DagaInfalible". CortarRiendasSub first checks the bodyguard: at the TENAZ position it only
 * issues a warning. Otherwise, if "TenazCarromato" starts with "EMBAUCADO", the dagger try stops
 * at a line of dialogue. If not, the reins are cut, both statuses are saved, and the sequence ends
 * with Tenaz walking off, being teleported and an achievement.
 */
using UnityEngine;
using System.Collections;

public class RiendasAlquimicasScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript riendas;
    public GameObject guardaespaldas;
    public GameObject tenaz;
    public GameObject daga;
    public GameObject[] riendasPuestas;
    public GameObject[] riendasCortadas;





    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(riendas.objectName))
        {
            // Default status comes from riendas.status, or "" when that is null.
            Settings.sceneryObjects.Add(riendas.objectName, new ObjetoEstado(riendas.status == null ? "" : riendas.status, false));
        }

        if (!Settings.sceneryObjects.ContainsKey("TenazCarromato"))
        {
            Settings.sceneryObjects.Add("TenazCarromato", new ObjetoEstado("EMBAUCADO", false));
        }
    }

    public void Reset()
    {
        RegisterStatus();

        if (Settings.sceneryObjects[riendas.objectName].Status.Equals("CORTADAS"))
        {
            foreach (GameObject g in riendasPuestas)
            {
                g.SetActive(false);
            }

            foreach (GameObject g in riendasCortadas)
            {
                g.SetActive(true);
            }

            riendas.objetoEscenarioScript.SetUsableWithObject(null);

            // Cut collider: offset (0,-0.09), size (0.9,0.34), spanning y -0.26 to 0.08. Intact
            // collider: offset 0, size (0.9,0.2), spanning y -0.1 to 0.1.
            riendas.objetoEscenario.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -0.09f);
            riendas.objetoEscenario.GetComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.34f);
        }
        else
        {
            foreach (GameObject g in riendasPuestas)
            {
                g.SetActive(true);
            }

            foreach (GameObject g in riendasCortadas)
            {
                g.SetActive(false);
            }

            riendas.objetoEscenarioScript.SetUsableWithObject("DagaInfalible");

            riendas.objetoEscenario.GetComponent<BoxCollider2D>().offset = new Vector2(0f, 0f);
            riendas.objetoEscenario.GetComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.2f);
        }
    }





    public void CortarRiendas()
    {
        StartCoroutine(CortarRiendasSub());
    }

    public IEnumerator CortarRiendasSub()
    {
        GuardaespaldasCarromatoScript guardaScript = guardaespaldas.GetComponent<GuardaespaldasCarromatoScript>();

        // In this branch the coroutine ends after the warning. The release lines at the bottom
        // belong only to the other branch.
        if (guardaScript.posicion.Equals(GuardaespaldasCarromatoScript.Posicion.TENAZ))
        {
            guardaScript.objetoAdvertencia = riendas.objetoEscenarioScript;
            guardaScript.Advertir("telekinesis");
        }
        else
        {
            // StartsWith means any status beginning with "EMBAUCADO" counts, including the
            // registered default.
            if (Settings.sceneryObjects["TenazCarromato"].Status.StartsWith("EMBAUCADO"))
            {
                // The telekinesis sound is started on both paths and faded out before any
                // dialogue.
                SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
                Globals.FlipWanderer(true);
                Globals.caminanteAnimator.Play("Telekinesis/RightR");
                yield return new WaitForSeconds(0.5f);
                daga.GetComponent<tk2dSpriteAnimator>().SetFrame(0);
                daga.SetActive(true);
                yield return new WaitForSeconds(0.5f);

                SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
                daga.SetActive(false);
                tenaz.GetComponent<TenazCarromatoScript>().Talk("text:/DTENCARR5", false);
                yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
            }
            else
            {
                SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
                Globals.FlipWanderer(true);
                Globals.caminanteAnimator.Play("Telekinesis/RightR");
                yield return new WaitForSeconds(1f);
                daga.GetComponent<tk2dSpriteAnimator>().SetFrame(0);
                daga.SetActive(true);
                daga.GetComponent<tk2dSpriteAnimator>().Play("idaga_usar");
                SoundManager.PlayOneShot("event:/FX/Objetos/Daga/DagaInfalibleCortarRiendas", true);
                yield return new WaitForSeconds(3f);
                daga.SetActive(false);

                SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
                // Both statuses are saved first. The layout that follows matches Reset's
                // "CORTADAS" branch.
                Settings.sceneryObjects["TenazCarromato"].SetStatus("LIBERADO", true, true);
                Settings.sceneryObjects[riendas.objectName].SetStatus("CORTADAS", true, true);

                foreach (GameObject g in riendasPuestas)
                {
                    g.SetActive(false);
                }

                foreach (GameObject g in riendasCortadas)
                {
                    g.SetActive(true);
                }

                riendas.objetoEscenarioScript.SetUsableWithObject(null);

                riendas.objetoEscenario.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -0.09f);
                riendas.objetoEscenario.GetComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.34f);

                tenaz.GetComponent<TenazCarromatoScript>().Talk("text:/DTENCARR7", false);
                yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

                // Tenaz's movement is reset and enabled, and the wait lasts until that script
                // disables itself. Only then is Tenaz set idle and teleported.
                PersonajeMovimientoScript movimientoTenaz = tenaz.GetComponent<PersonajeMovimientoScript>();
                movimientoTenaz.Reset();
                movimientoTenaz.enabled = true;
                yield return new WaitForSeconds(1.5f);
                tenaz.GetComponentInChildren<FadeOutScript>().enabled = true;
                yield return new WaitForSeconds(0.6f);
                tenaz.GetComponent<ObjetoScript>().SetInteractiveAndVisibleOnScenery(false);
                yield return new WaitWhile(() => movimientoTenaz.enabled);
                tenaz.GetComponentInChildren<tk2dSpriteAnimator>().Play("TenazEspera");
                guardaScript.TeleportTenaz();
                yield return new WaitForSeconds(2.5f);
                guardaScript.TalkTenazLiberado();
                yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
                // The achievement is saved only on the path where the reins are cut.
                Settings.SaveAchievement("LOGRO_TENAZ");
            }

            NavegacionScript.navigation = true;
            InterfacesCaminanteScript.interactionLock = false;
            riendas.objetoEscenarioScript.doing = false;
            riendas.objetoEscenarioScript.ready = true;
        }
    }
}
