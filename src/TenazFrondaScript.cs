/*
 * Places Tenaz at its start position each time the object is enabled and shows it only when
 * TenazCarromato is LIBERADO and TorvoFrondaGlobal is not AUSENTE. Interacting cycles through four
 * dialogue lines and plays a talk animation until the dialogue interface closes.
 */
using System.Collections;
using UnityEngine;

public class TenazFrondaScript : MonoBehaviour
{
    public ObjetoScript tenaz;
    public Transform posicionInicial;
    /// <summary>
    /// Wraps with modulo, so the fifth talk repeats the first line.
    /// </summary>
    private int contDialog;
    private readonly string[] dialogo =
    {
        "text:/DTENFRON5A",
        "text:/DTENFRON5B",
        "text:/DTENFRON5C",
        "text:/DTENFRON5D"
    };

    private tk2dSpriteAnimator anim;

    private void Awake()
    {
        anim = tenaz.objetoEscenario.GetComponent<tk2dSpriteAnimator>();
    }

    private void OnEnable()
    {
        tenaz.transform.position = posicionInicial.position;

        // AUSENTE is checked first, so it hides Tenaz even when Tenaz is freed.
        if ("AUSENTE".Equals(Settings.sceneryObjects["TorvoFrondaGlobal"].Status))
        {
            tenaz.SetInteractiveAndVisibleOnScenery(false);
        }
        else if ("LIBERADO".Equals(Settings.sceneryObjects["TenazCarromato"].Status))
        {
            tenaz.SetInteractiveAndVisibleOnScenery(true);
        }
        else
        {
            tenaz.SetInteractiveAndVisibleOnScenery(false);
        }
    }

    /// <summary>
    ///     Triggers an interaction with the character.
    /// </summary>
    public void Interactuar()
    {
        Settings.characters[tenaz.objectName].textId = dialogo[contDialog];
        contDialog = (contDialog + 1) % dialogo.Length;
        // Passing true makes TalkSub give back navigation and interaction when it ends.
        StartCoroutine(TalkSub(true));
    }

    /// <summary>
    ///     Launches conversation with the character.
    /// </summary>
    private IEnumerator TalkSub(bool restoreInteraction)
    {
        Globals.SetIdleAuto(transform);
        anim.Play("TenazHablar");
        tenaz.GetComponent<PersonajeScript>().Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
        // The wait animation returns only after the dialogue interface closes.
        anim.Play("TenazEspera");

        if (restoreInteraction)
        {
            NavegacionScript.navigation = true;
            InterfacesCaminanteScript.interactionLock = false;
        }

        tenaz.objetoEscenarioScript.doing = false;
        tenaz.objetoEscenarioScript.ready = true;
    }
}
