/*
 * Keeps an idol's scenery state in Settings.sceneryObjects and runs its one-time spirit scene and
 * scroll interaction. RegisterStatus seeds two entries: the idol under its objectName, and
 * "DialogoSonadorIdolo" starting at "INICIO". Reset calls it and then picks the idol's observation
 * text from the idol's status. TalkAtFirst plays the scene only while the dialogue is at "INICIO"
 * and the idol status is empty. Both of its branches end by releasing interactionLock and
 * navigation and marking the idol's scene script as not doing and ready.
 */
using System;
using System.Collections;
using UnityEngine;

/*
 * Text
 * Actions
 */
public class IdoloGuardianScript : MonoBehaviour, IObjetoDinamico, ITexto
{
    /// <summary>
    /// Scenery object whose objectName keys the idol's entry in Settings.sceneryObjects.
    /// </summary>
    public ObjetoScript idolo;

    /// <summary>
    /// Text ids assigned to the idol's ObjetoObservarTextoScript: the initial one before the scroll
    /// is used, the final one afterwards. GetTextIds returns both.
    /// </summary>
    public string textoInicial;
    public string textoFinal;

    public void RegisterStatus()
    {
        // Entries are added only when missing, so a status already stored is kept. A null idol
        // status is stored as "".
        if (!Settings.sceneryObjects.ContainsKey(idolo.objectName))
        {
            Settings.sceneryObjects.Add(idolo.objectName, new ObjetoEstado(idolo.status ?? "", idolo.ignoreMementoMori));
        }

        if (!Settings.sceneryObjects.ContainsKey("DialogoSonadorIdolo"))
        {
            Settings.sceneryObjects.Add("DialogoSonadorIdolo", new ObjetoEstado("INICIO", idolo.ignoreMementoMori));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        idolo.RegisterStatus();

        // Runs after both registrations so the lookup cannot miss. This restores the correct
        // observation text from the saved status.
        if ("COMBINADO_CON_IPERGAMINO".Equals(Settings.sceneryObjects[idolo.objectName].Status))
        {
            idolo.objetoEscenario.GetComponent<ObjetoObservarTextoScript>().textId = textoFinal;
        }
        else
        {
            idolo.objetoEscenario.GetComponent<ObjetoObservarTextoScript>().textId = textoInicial;
        }
    }

    public void TalkAtFirst()
    {
        // After UsarPergamino the idol status is "COMBINADO_CON_IPERGAMINO", so the scene cannot
        // start once the scroll has been used.
        if ("INICIO".Equals(Settings.sceneryObjects["DialogoSonadorIdolo"].Status) && "".Equals(Settings.sceneryObjects[idolo.objectName].Status))
        {
            // The dialogue is marked "INICIADO" before the coroutine starts, so a repeated call
            // takes the else branch.
            Settings.sceneryObjects["DialogoSonadorIdolo"].SetStatus("INICIADO", true, true);
            StartCoroutine(TalkAtFirstSub());
        }
        else
        {
            // No scene plays, so control is handed back to the player at once.
            InterfacesCaminanteScript.interactionLock = false;
            NavegacionScript.navigation = true;

            idolo.objetoEscenarioScript.doing = false;
            idolo.objetoEscenarioScript.ready = true;
        }
    }

    /// <summary>
    /// The spirit appears and fades in over two 0.5 s waits. Then it speaks "text:/DSONNANY5", and
    /// fades out once the dialogue interface closes.
    /// </summary>
    private IEnumerator TalkAtFirstSub()
    {
        yield return new WaitForSeconds(0.5f);
        Globals.caminanteScript.sonadorNino.SetActive(true);

        SoundManager.PlayOneShot3D(
            "event:/FX/Personajes/Espiritu/EspirituIn_3D",
            Globals.caminanteScript.sonadorNino.transform.position,
            Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY
        );

        Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        Globals.caminanteAnimator.Play("Look/Down/Front");

        yield return new WaitForSeconds(0.5f);
        PersonajeScript personajeScript = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
        Settings.characters["SonadorNino"].textId = "text:/DSONNANY5";
        personajeScript.Execute();

        // Waits until the dialogue interface is inactive, that is, until the player closes the
        // dialogue.
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
        Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;

        SoundManager.PlayOneShot3D(
            "event:/FX/Personajes/Espiritu/EspirituOut_3D",
            Globals.caminanteScript.sonadorNino.transform.position,
            Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY
        );

        yield return new WaitForSeconds(1f);
        Globals.caminanteScript.sonadorNino.SetActive(false);

        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;

        idolo.objetoEscenarioScript.doing = false;
        idolo.objetoEscenarioScript.ready = true;
    }

    public void UsarPergamino()
    {
        // Also sets the dialogue to "INICIADO", so the first-talk scene never plays once the
        // scroll is used.
        Settings.sceneryObjects["DialogoSonadorIdolo"].SetStatus("INICIADO", true, true);
        Settings.sceneryObjects[idolo.objectName].SetStatus("COMBINADO_CON_IPERGAMINO", true, true);
        idolo.objetoEscenario.GetComponent<ObjetoObservarTextoScript>().textId = textoFinal;
        idolo.objetoEscenario.GetComponent<ObjetoObservarTextoScript>().Execute();
    }

    /// <summary>
    /// Order is initial text, then final text.
    /// </summary>
    public string[] GetTextIds()
    {
        return new string[]
        {
            textoInicial,
            textoFinal
        };
    }
}
