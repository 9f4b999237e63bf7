/*
 * Controls the sleeping Torvo in the cave and the night ambush by the Torvo at the entrance,
 * through the TorvoCueva and TenazCarromato statuses. Once Tenaz is LIBERADO, Torvo stays hidden
 * and the entrance gets no periods. Otherwise, entering the cave at full night puts Torvo to
 * sleep, while night falling with the cave in any other state turns on the ambush by giving
 * torvoEntrada the GameNight period.
 */
using System.Collections;
using UnityEngine;

public class TorvoCuevaScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript torvo;
    public SoundEventEmitter sound;
    public TorvoFrondaScript torvoEntrada;

    /// <summary>
    ///     Registers the initial state of the object.
    /// </summary>
    public void RegisterStatus()
    {
        // TorvoCueva starts empty and TenazCarromato starts as EMBAUCADO; existing entries are
        // kept.
        if (!Settings.sceneryObjects.ContainsKey("TorvoCueva")) Settings.sceneryObjects.Add("TorvoCueva", new ObjetoEstado("", false));
        if (!Settings.sceneryObjects.ContainsKey("TenazCarromato")) Settings.sceneryObjects.Add("TenazCarromato", new ObjetoEstado("EMBAUCADO", false));
    }

    /// <summary>
    ///     Restores the initial state of the object.
    /// </summary>
    public void Reset()
    {
        RegisterStatus();
        torvo.RegisterStatus();

        // Periods are given back to the entrance Torvo only for a saved ambush that has not been
        // ended by freeing Tenaz.
        if ("LIBERADO".Equals(Settings.sceneryObjects["TenazCarromato"].Status))
            torvoEntrada.periodos = new string[] { };
        else if ("EMBOSCADA".Equals(Settings.sceneryObjects["TorvoCueva"].Status))
            torvoEntrada.periodos = new[] { "GameNight" };
        else
            torvoEntrada.periodos = new string[] { };
    }

    private void OnEnable()
    {
        if ("LIBERADO".Equals(Settings.sceneryObjects["TenazCarromato"].Status))
        {
            torvo.objetoEscenarioScript.SetInteractiveAndVisibleOnScenery(false);
            torvo.objetoMeditacionScript.ready = false;
            sound.enabled = false;
        }
        else if (!"EMBOSCADA".Equals(Settings.sceneryObjects["TorvoCueva"].Status) && TimeScript.GetAlpha("GameNight") == 1)
        {
            Settings.sceneryObjects["TorvoCueva"].SetStatus("DURMIENDO", true, false);
            torvo.objetoEscenarioScript.SetInteractiveAndVisibleOnScenery(true);
            torvo.objetoMeditacionScript.ready = true;
            sound.enabled = true;

            // Only the lowest-numbered TorvoFronda1 to 7 that is ATONTADO becomes ACECHANDO; the
            // break stops after the first match.
            for (var i = 1; i <= 7; i++)
                if ("ATONTADO".Equals(Settings.sceneryObjects["TorvoFronda" + i].Status))
                {
                    Settings.sceneryObjects["TorvoFronda" + i].SetStatus("ACECHANDO", true, false);
                    break;
                }

            Settings.SaveAchievement("LOGRO_CUEVA_TORVO");
        }
        else
        {
            torvo.objetoEscenarioScript.SetInteractiveAndVisibleOnScenery(false);
            torvo.objetoMeditacionScript.ready = false;
            sound.enabled = false;
        }
    }

    private void Update()
    {
        if ("LIBERADO".Equals(Settings.sceneryObjects["TenazCarromato"].Status))
            return;

        // The empty-periods check makes this fire once: after it sets GameNight, later frames skip
        // it. A DURMIENDO status set in OnEnable blocks the ambush.
        if (!"DURMIENDO".Equals(Settings.sceneryObjects["TorvoCueva"].Status) && TimeScript.GetAlpha("GameNight") == 1 && torvoEntrada.periodos.Length == 0)
        {
            Settings.sceneryObjects["TorvoCueva"].SetStatus("EMBOSCADA", true, false);
            torvoEntrada.periodos = new[] { "GameNight" };
        }
    }

    public void Talk()
    {
        StartCoroutine(TalkSub());
    }

    /// <summary>
    ///     Talking to Torvo
    /// </summary>
    private IEnumerator TalkSub()
    {
        Globals.SetIdleUp();
        Settings.characters["TorvoFronda"].textId = "text:/DTORFRON5";
        torvo.GetComponent<PersonajeScript>().Execute();
        // Navigation and interaction come back only after the dialogue interface closes.
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
    }
}
