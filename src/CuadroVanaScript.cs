/*
 * Handles a painting that the dagger cuts away. Its state is stored under cuadro.objectName. When
 * the status is "COMBINADO_CON_IDAGA", both the painting and its dressing-room copy are hidden and
 * their path colliders are off; otherwise they are shown and on. UsarDaga plays two dagger cuts
 * and then applies and saves that state.
 */
using System.Collections;
using UnityEngine;

public class CuadroVanaScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript cuadro;
    public ObjetoScript cuadroCamerino;
    public GameObject daga1;
    public GameObject daga2;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(cuadro.objectName))
        {
            // The initial status comes from cuadro.status, or an empty string when it is null; an
            // existing entry is kept.
            Settings.sceneryObjects.Add(cuadro.objectName, new ObjetoEstado(cuadro.status ?? "", false));
        }
    }

    public void Reset()
    {
        RegisterStatus();

        if ("COMBINADO_CON_IDAGA".Equals(Settings.sceneryObjects[cuadro.objectName].Status))
        {
            cuadro.SetInteractiveAndVisibleOnScenery(false);
            cuadro.pathCollider.enabled = false;
            cuadroCamerino.pathCollider.enabled = false;
            cuadroCamerino.SetVisibleOnScenery(false);
        }
        else
        {
            cuadro.SetInteractiveAndVisibleOnScenery(true);
            cuadro.pathCollider.enabled = true;
            cuadroCamerino.pathCollider.enabled = true;
            cuadroCamerino.SetVisibleOnScenery(true);
        }
    }

    public void UsarDaga()
    {
        StartCoroutine(UsarDagaSub());
    }

    private IEnumerator UsarDagaSub()
    {
        Globals.SetIdleAuto(this.transform);
        yield return new WaitForSeconds(0.3f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis);
        // Front telekinesis when the walker stands higher on screen than the painting, back
        // telekinesis otherwise.
        if (Globals.caminante.transform.position.y > this.transform.position.y)
        {
            Globals.caminanteAnimator.Play("Telekinesis/Front");
        }
        else
        {
            Globals.caminanteAnimator.Play("Telekinesis/Back");
        }
        yield return new WaitForSeconds(0.5f);

        // The two daggers cut in turn, 3 s each, each with the same cutting sound.
        daga1.SetActive(true);
        daga1.GetComponent<tk2dSpriteAnimator>().Play("idaga_usar");
        SoundManager.PlayOneShot("event:/FX/Objetos/Daga/DagaInfalibleCortarCuadro");
        yield return new WaitForSeconds(3f);

        daga1.SetActive(false);
        daga2.SetActive(true);
        daga2.GetComponent<tk2dSpriteAnimator>().Play("idaga_usar");
        SoundManager.PlayOneShot("event:/FX/Objetos/Daga/DagaInfalibleCortarCuadro");
        yield return new WaitForSeconds(3f);

        daga2.SetActive(false);
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis);

        cuadro.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        Globals.SetIdle();
        // The cut state is saved only after the fade-out, then applied just as Reset does for the
        // cut case.
        Settings.sceneryObjects[cuadro.objectName].SetStatus("COMBINADO_CON_IDAGA");
        cuadro.SetInteractiveAndVisibleOnScenery(false);
        cuadro.pathCollider.enabled = false;
        cuadroCamerino.pathCollider.enabled = false;
        cuadroCamerino.SetVisibleOnScenery(false);

        // ANIMACION FINAL COMPLETADA
        cuadro.objetoEscenarioScript.doing = false;
        cuadro.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
