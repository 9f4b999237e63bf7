/*
 * Keeps the "BulboSinaptico" entry, stored under that fixed key rather than the bulb's own name,
 * either empty (closed) or "COMBINADO_CON_IFRASCO" (opened with the enchanted-water flask). Reset
 * applies the matching animation, night masks, flower renderers and accepted object. UsarFrascoSub
 * plays the flask sequence and finishes in the same state as Reset's open case before saving the
 * status. IsEssenceActive reports the open state.
 */
using System.Collections;
using UnityEngine;

public class BulboSinapticoScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica
{
    public ObjetoScript bulbo;
    public tk2dSpriteAnimator anim;
    public GameObject frasco;
    public GameObject mascaraNoche;
    public GameObject mascaraNocheFlores;
    public MeshRenderer[] flores;

    public void RegisterStatus()
    {
        // Registers the entry as closed only when it is absent, so a saved status survives
        // repeated Reset calls.
        if (!Settings.sceneryObjects.ContainsKey("BulboSinaptico"))
        {
            Settings.sceneryObjects.Add("BulboSinaptico", new ObjetoEstado("", false));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        bulbo.RegisterStatus();

        switch (Settings.sceneryObjects["BulboSinaptico"].Status)
        {
            case "COMBINADO_CON_IFRASCO":
                anim.Play("BulboAbierto");
                // Once open, the bulb accepts no object, so the flask cannot be used twice.
                bulbo.objetoEscenarioScript.SetUsableWithObject(null);
                mascaraNoche.SetActive(false);
                mascaraNocheFlores.SetActive(true);
                foreach (MeshRenderer flor in flores)
                {
                    flor.enabled = true;
                }
                break;
            default:
                // The default branch covers the empty status and any unrecognised value, restoring
                // the closed state that accepts "FrascoAguaEncantada".
                anim.Play("BulboCerrado");
                bulbo.objetoEscenarioScript.SetUsableWithObject("FrascoAguaEncantada");
                mascaraNoche.SetActive(true);
                mascaraNocheFlores.SetActive(false);
                foreach (MeshRenderer flor in flores)
                {
                    flor.enabled = false;
                }
                break;
        }
    }

    public void UsarFrasco()
    {
        StartCoroutine(UsarFrascoSub());
    }

    /// <summary>
    /// Telekinesis and flask animation for 3 s, then the bulb grows. The night mask is swapped for
    /// the flowers' mask and each flower fades in.
    /// </summary>
    private IEnumerator UsarFrascoSub()
    {
        Globals.SetIdle();
        yield return new WaitForSeconds(.3f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Front");
        yield return new WaitForSeconds(.5f);

        frasco.SetActive(true);
        frasco.GetComponent<tk2dSpriteAnimator>().Play("Ifrasco_usar");
        SoundManager.PlayOneShot("event:/FX/Objetos/FrascoAguaEncantadaUsar", true);

        yield return new WaitForSeconds(3f);
        frasco.SetActive(false);

        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdle();

        yield return new WaitForSeconds(.6f);

        SoundManager.PlayOneShot("event:/FX/Escenarios/Incuria/BulboFlorece", true);
        anim.Play("BulboCrece");

        yield return new WaitForSeconds(1.4f);

        mascaraNoche.SetActive(false);
        mascaraNocheFlores.SetActive(true);
        foreach (MeshRenderer flor in flores)
        {
            // The fade-out component is set immediately before the renderer and the fade-in are
            // enabled, so the flowers fade in from the fade-out's end state.
            flor.GetComponent<FadeOutScript>().SetInmediate();
            flor.enabled = true;
            flor.GetComponent<FadeInScript>().enabled = true;
        }

        yield return new WaitForSeconds(1f);

        // The flask leaves the inventory and the status is saved only at the very end, after 0.3 +
        // 0.5 + 3 + 0.6 + 1.4 + 1 = 6.8 s of waits.
        Settings.inventoryObjects.Remove("FrascoAguaEncantada");
        Settings.sceneryObjects["BulboSinaptico"].SetStatus("COMBINADO_CON_IFRASCO", true, true);
        bulbo.objetoEscenarioScript.SetUsableWithObject(null);
        bulbo.objetoEscenarioScript.doing = false;
        bulbo.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    public bool IsEssenceActive()
    {
        return Settings.sceneryObjects["BulboSinaptico"].Status.Equals("COMBINADO_CON_IFRASCO");
    }
}
