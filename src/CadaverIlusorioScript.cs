/*
 * Keeps a saved reveal state for one scenery object and makes its stage sprite, meditation sprite
 * and essence type match that state. Reset reads the status and applies either the initial look or
 * the revealed one. MakeVisible plays the reveal, waits for meditation to close and stores
 * "REVELADO". It then runs a short scripted appearance of the child dreamer while holding the
 * interaction lock with navigation off. IsEssenceActive reports the same stored status.
 */
using System.Collections;
using UnityEngine;

/* 
   Objetos: 
   - Cadaver
*/
public class CadaverIlusorioScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica
{
    public ObjetoScript cadaver;

    /// <summary>
    /// Adds the entry only when it is missing, so a status already loaded or set is kept; the empty
    /// status it starts with is the one Reset's first branch matches.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(cadaver.objectName))
        {
            Settings.sceneryObjects.Add(cadaver.objectName, new ObjetoEstado(""));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        cadaver.RegisterStatus();

        // A status other than empty or "REVELADO" leaves the sprites and the essence type
        // unchanged.
        if (Settings.sceneryObjects[cadaver.objectName].Status.Equals(""))
        {
            cadaver.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("CriaCadaver");
            cadaver.objetoMeditacion.GetComponent<tk2dSprite>().SetSprite("CriaCadaver");
            cadaver.objetoMeditacionScript.SetTipoEsencia("custom");
        }
        else if (Settings.sceneryObjects[cadaver.objectName].Status.Equals("REVELADO"))
        {
            cadaver.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("CriaAutomata");
            cadaver.objetoMeditacion.GetComponent<tk2dSprite>().SetSprite("CriaAutomata");
            cadaver.objetoMeditacionScript.SetTipoEsencia("abierta");
        }
    }

    public void MakeVisible()
    {
        StartCoroutine(MakeVisibleSub());
    }

    /// <summary>
    /// The stage sprite changes at once, but the meditation sprite, the essence type and the saved
    /// status wait until the meditation object is deactivated.
    /// </summary>
    private IEnumerator MakeVisibleSub()
    {
        // Pongo puntero de espera
        Globals.punteroScript.SetPuntero("Puntero-espera");

        // Animación del objeto
        cadaver.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("CriaAutomata");

        // Sonido
        SoundManager.PlayOneShot("event:/FX/Objetos/RevelarAlquimia");

        // Esperamos a que acabe de meditar
        yield return new WaitWhile(() => cadaver.objetoMeditacion.gameObject.activeSelf);

        // Cambiar sprite en meditación
        cadaver.objetoMeditacion.GetComponent<tk2dSprite>().SetSprite("CriaAutomata");
        cadaver.objetoMeditacionScript.SetTipoEsencia("abierta");

        // Registrar estado
        Settings.sceneryObjects[cadaver.objectName].SetStatus("REVELADO", true, true);

        // Avisamos al sonador
        Globals.caminante.GetComponent<InterfacesCaminanteScript>().EndMeditation();

        // Waits for the current holder of the interaction lock to release it, then takes the lock
        // itself; the lock and navigation are restored only at the very end.
        yield return new WaitWhile(() => InterfacesCaminanteScript.interactionLock);

        Globals.SetIdle();
        InterfacesCaminanteScript.interactionLock = true;
        NavegacionScript.navigation = false;

        // Parpadeos
        Globals.caminanteScript.sonadorNino.SetActive(true);
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
        Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        Globals.caminanteAnimator.Play("Look/Down/Front");
        yield return new WaitForSeconds(0.5f);

        // Secuencia
        PersonajeScript personaje = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
        // The dialogue id must be set before Execute; the coroutine then waits until the dialogue
        // interface closes.
        Settings.characters["SonadorNino"].textId = "text:/DSONNFRON2";
        personaje.Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        // Salida
        Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
        yield return new WaitForSeconds(1f);
        Globals.caminanteScript.sonadorNino.SetActive(false);

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
    }

    public bool IsEssenceActive()
    {
        // Calling Equals on the literal gives false rather than throwing if Status is null; the
        // lookup still needs RegisterStatus to have added the entry.
        return "REVELADO".Equals(Settings.sceneryObjects[cadaver.objectName].Status);
    }
}
