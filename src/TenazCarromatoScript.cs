/*
 * Controls the character tenaz, whose persistent status decides its visibility, the item it
 * accepts and the dialogue it gives; handing it PelajeTorvo moves it to INFORMADO. Interactuar and
 * UsarPelajeTorvo both check the bodyguard's posicion first. While he stands at TENAZ, talking
 * gives a warning line and giving the item goes to his Advertir escalation instead.
 */
using System.Collections;
using UnityEngine;

public class TenazCarromatoScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript tenaz;
    public GameObject guardaespaldas;
    public GameObject pelajeTorvo;
    public Transform posicionInicial;

    //Privada
    private readonly string[] dialogo2 = { "text:/DTENCARR2A", "text:/DTENCARR2B", "text:/DTENCARR2C" };
    private readonly string[] dialogo7 = { "text:/DTENCARR7A", "text:/DTENCARR7B" };
    private int contDialog2;
    private int contDialog7;
    private tk2dSpriteAnimator anim;

    /// <summary>
    /// Sets the status to EMBAUCADO only when no saved status exists.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(tenaz.objectName))
        {
            Settings.sceneryObjects.Add(tenaz.objectName, new ObjetoEstado("EMBAUCADO", false));
        }
    }

    /// <summary>
    /// Puts tenaz back at its start spot and sets it up from its status. LIBERADO hides it and
    /// accepts nothing, INFORMADO shows it and accepts nothing, and any other status shows it and
    /// accepts PelajeTorvo.
    /// </summary>
    public void Reset()
    {
        RegisterStatus();
        tenaz.RegisterStatus();

        tenaz.transform.position = posicionInicial.position;

        if ("LIBERADO".Equals(Settings.sceneryObjects[tenaz.objectName].Status))
        {
            tenaz.SetInteractiveAndVisibleOnScenery(false);
            tenaz.objetoEscenarioScript.SetUsableWithObject(null);
        }
        else if ("INFORMADO".Equals(Settings.sceneryObjects[tenaz.objectName].Status))
        {
            tenaz.SetInteractiveAndVisibleOnScenery(true);
            tenaz.objetoEscenarioScript.SetUsableWithObject(null);
        }
        else
        {
            tenaz.SetInteractiveAndVisibleOnScenery(true);
            tenaz.objetoEscenarioScript.SetUsableWithObject("PelajeTorvo");
        }
    }

    void Awake()
    {
        anim = tenaz.objetoEscenario.GetComponent<tk2dSpriteAnimator>();
    }

    /// <summary>
    /// Checks in order: bodyguard at TENAZ, then EMBAUCADO, then EMBAUCADO_2, then any other
    /// status. The first EMBAUCADO talk moves the status on, so later talks cycle dialogo2 as A, B,
    /// C, A.
    /// </summary>
    public void Interactuar()
    {
        //Dice el texto de guardaespaldas si está en posición.
        if (guardaespaldas.GetComponent<GuardaespaldasCarromatoScript>().posicion.Equals(GuardaespaldasCarromatoScript.Posicion.TENAZ))
        {
            Talk("text:/DTENCARR3", true);
        }
        else if ("EMBAUCADO".Equals(Settings.sceneryObjects[tenaz.objectName].Status))
        {
            Settings.sceneryObjects[tenaz.objectName].SetStatus("EMBAUCADO_2", true, true);
            Talk("text:/DTENCARR1", true);
        }
        else if ("EMBAUCADO_2".Equals(Settings.sceneryObjects[tenaz.objectName].Status))
        {
            Settings.characters[tenaz.objectName].textId = dialogo2[contDialog2];
            contDialog2 = (contDialog2 + 1) % dialogo2.Length;

            StartCoroutine(TalkSub(true));
        }
        else
        {
            Settings.characters[tenaz.objectName].textId = dialogo7[contDialog7];
            contDialog7 = (contDialog7 + 1) % dialogo7.Length;

            StartCoroutine(TalkSub(true));
        }
    }

    public void Talk(string textId, bool restoreInteraction)
    {
        Settings.characters[tenaz.objectName].textId = textId;

        StartCoroutine(TalkSub(restoreInteraction));
    }

    /// <summary>
    /// When restoreInteraction is false, navigation and interaction stay locked for the caller to
    /// release; the scenery object is marked done either way.
    /// </summary>
    IEnumerator TalkSub(bool restoreInteraction)
    {
        Globals.SetIdleAuto(transform);
        anim.Play("TenazHablar");
        tenaz.GetComponent<PersonajeScript>().Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
        anim.Play("TenazEspera");

        if (restoreInteraction)
        {
            NavegacionScript.navigation = true;
            InterfacesCaminanteScript.interactionLock = false;
        }

        tenaz.objetoEscenarioScript.doing = false;
        tenaz.objetoEscenarioScript.ready = true;
    }

    public void UsarPelajeTorvo()
    {
        StartCoroutine(UsarPelajeTorvoSub());
    }

    /// <summary>
    /// While the bodyguard is at TENAZ, tenaz's scenery object is handed to him as
    /// objetoAdvertencia so his warning coroutines release it, and the fur is not given.
    /// </summary>
    IEnumerator UsarPelajeTorvoSub()
    {
        var guardaespaldasScript = guardaespaldas.GetComponent<GuardaespaldasCarromatoScript>();

        //Comprobamos si guardaespaldas está escondido (hace la advertencia).
        if (guardaespaldasScript.posicion.Equals(GuardaespaldasCarromatoScript.Posicion.TENAZ))
        {
            guardaespaldasScript.objetoAdvertencia = tenaz.objetoEscenarioScript;
            guardaespaldasScript.Advertir("giving");
        }
        else
        {
            Globals.caminanteAnimator.Play("Giving");
            yield return new WaitForSeconds(0.8f);

            // The giving pose is frozen and the fur shown while tenaz speaks; both are undone
            // after the dialogue.
            Globals.caminanteAnimator.Pause();
            pelajeTorvo.SetActive(true);
            // With INFORMADO set and no usable object, the fur cannot be given again, and Reset
            // brings back the same state.
            Settings.sceneryObjects[tenaz.objectName].SetStatus("INFORMADO", true, true);
            tenaz.objetoEscenarioScript.SetUsableWithObject(null);
            Settings.characters[tenaz.objectName].textId = "text:/DTENCARR6";
            anim.Play("TenazHablar");
            tenaz.GetComponent<PersonajeScript>().Execute();
            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
            anim.Play("TenazEspera");
            pelajeTorvo.SetActive(false);
            Globals.caminanteAnimator.Resume();

            yield return new WaitForSeconds(0.5f);
            NavegacionScript.navigation = true;
            InterfacesCaminanteScript.interactionLock = false;
            tenaz.objetoEscenarioScript.doing = false;
            tenaz.objetoEscenarioScript.ready = true;
        }
    }
}
