/*
 * Shows, hides and frightens a forgotten character from a status string made of a prefix
 * (INVISIBLE, VISIBLE or ELIMINADO) and an optional ASUSTADO suffix. Reset applies the stored
 * status to visibility, meditation essence type, looping sound, animation and description text.
 * MakeVisible and MakeAsustado each change one part of the string and save it, and Talk picks the
 * dialogue list by the suffix.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OlvidadoScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript olvidado;
    public PersonajeScript dialogo;
    public tk2dSpriteAnimator anim;
    public string animNormal;
    public string animAsustado;
    public GameObject sonido;

    readonly string[] dialogo1 = { "text:/DOLVMAR1", "text:/DOLVMAR2", "text:/DOLVMAR3" };
    readonly string[] dialogo2 = { "text:/DOLVASMAR1", "text:/DOLVASMAR2" };

    /// <summary>
    /// Static, so all instances share these positions in the two dialogue cycles.
    /// </summary>
    static int contDial1 = 0;
    static int contDial2 = 0;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(olvidado.objectName))
        {
            // Uses the object's preset status or an empty string. The empty string matches none of
            // the prefixes in Reset, so visibility is left as it is.
            Settings.sceneryObjects.Add(olvidado.objectName, new ObjetoEstado(olvidado.status ?? "", true));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        olvidado.RegisterStatus();

        // Switched off first so that only an INVISIBLE status turns the sound on.
        if (sonido != null)
        {
            sonido.SetActive(false);
        }

        if (Settings.sceneryObjects[olvidado.objectName].Status.StartsWith("INVISIBLE"))
        {
            if (sonido != null)
            {
                sonido.SetActive(true);
            }

            olvidado.SetInteractiveAndVisibleOnScenery(false);
            olvidado.objetoMeditacionScript.SetTipoEsencia("custom");
        }
        else if (Settings.sceneryObjects[olvidado.objectName].Status.StartsWith("VISIBLE"))
        {
            olvidado.SetInteractiveAndVisibleOnScenery(true);
            olvidado.objetoMeditacionScript.SetTipoEsencia("abierta");
        }
        else if (Settings.sceneryObjects[olvidado.objectName].Status.StartsWith("ELIMINADO"))
        {
            olvidado.SetInteractiveAndVisibleOnScenery(false);
            olvidado.objetoMeditacionScript.SetTipoEsencia("abierta");
        }

        if (Settings.sceneryObjects[olvidado.objectName].Status.EndsWith("ASUSTADO"))
        {
            anim.Play(animAsustado);
            olvidado.escenarioTextoId = "text:/E_D2_MAR";
        }
        else
        {
            anim.Play(animNormal);
            olvidado.escenarioTextoId = "text:/E_D_MAR";
        }
    }

    public void MakeVisible()
    {
        if (sonido != null)
        {
            sonido.SetActive(false);
        }

        StartCoroutine(MakeVisibleSub());
    }

    IEnumerator MakeVisibleSub()
    {
        Globals.punteroScript.SetPuntero("Puntero-espera");

        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RevelarOculto", true);

        olvidado.SetInteractiveAndVisibleOnScenery(true);
        olvidado.objetoMeditacionScript.SetTipoEsencia("abierta");

        // The status is saved only after the meditation object closes.
        yield return new WaitWhile(() => olvidado.objetoMeditacion.gameObject.activeSelf);

        // Keeps any suffix, so INVISIBLE_ASUSTADO becomes VISIBLE_ASUSTADO.
        Settings.sceneryObjects[olvidado.objectName].SetStatus(Settings.sceneryObjects[olvidado.objectName].Status.Replace("INVISIBLE", "VISIBLE"), true, true);

        AchievementsManager.AddProgress("LOGRO_OLV_MARANA", olvidado.objectName);
        AchievementsManager.AddProgress("LOGRO_OLVIDADOS", olvidado.objectName);

        InterfacesCaminanteScript.interactionLock = false;
    }

    public void MakeAsustado()
    {
        anim.Play(animAsustado);
        olvidado.escenarioTextoId = "text:/E_D2_MAR";
        // Appends the suffix, so VISIBLE becomes VISIBLE_ASUSTADO, which Reset and Talk detect
        // with EndsWith.
        Settings.sceneryObjects[olvidado.objectName].SetStatus(Settings.sceneryObjects[olvidado.objectName].Status + "_ASUSTADO", true, true);
    }

    public void Talk()
    {
        Globals.SetIdleUp();

        // A frightened character cycles the two-line list; otherwise the three-line list is used.
        if (Settings.sceneryObjects[olvidado.objectName].Status.EndsWith("ASUSTADO"))
        {
            Settings.characters["Olvidado"].textId = dialogo2[contDial2];
            contDial2 = (contDial2 + 1) % dialogo2.Length;
        }
        else
        {
            Settings.characters["Olvidado"].textId = dialogo1[contDial1];
            contDial1 = (contDial1 + 1) % dialogo1.Length;
        }

        dialogo.Execute();
    }
}
