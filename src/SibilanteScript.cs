/*
 * Manages one of four Sibilante points and the mirror whose stone casing wears away as points are
 * activated. Each point keeps its own status, "Sibilante1" to "Sibilante4". The number marked
 * "ACTIVADO" picks the sprites of the mirror and its stone casing from spritesEspejo. Reset
 * rebuilds this from the saved statuses, and UsarEmblema plays the emblem, pans the camera to the
 * mirror, then writes the status and recounts.
 */
using System.Collections;
using UnityEngine;

public class SibilanteScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript sibilante;
    public GameObject emblema;
    public GameObject emblemaSibilante;
    public ObjetoScript espejo;
    public ObjetoScript espejoPiedra;
    /// <summary>
    /// The mirror uses the active count as its index and the stone uses the count plus one, so with
    /// 0 to 4 active the index stays within the six entries. For example, 2 active gives the mirror
    /// "EspejoPiedra3" and the stone "EspejoPiedra4"; 4 active gives both "transparent".
    /// </summary>
    string[] spritesEspejo = { "EspejoPiedra1", "EspejoPiedra2", "EspejoPiedra3", "EspejoPiedra4", "transparent", "transparent" };

    public void RegisterStatus()
    {
        // Registers all four points, not just this one, each with an empty status and only when
        // missing.
        for (int i = 1; i <= 4; i++)
        {
            if (!Settings.sceneryObjects.ContainsKey("Sibilante" + i))
                Settings.sceneryObjects.Add("Sibilante" + i, new ObjetoEstado("", true));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        espejo.RegisterStatus();
        espejoPiedra.RegisterStatus();

        if ("ACTIVADO".Equals(Settings.sceneryObjects[sibilante.objectName].Status))
        {
            sibilante.objetoEscenarioScript.SetUsableWithObject(null);
            emblemaSibilante.GetComponent<FadeInScript>().SetInmediate();
        }
        else
        {
            sibilante.objetoEscenarioScript.SetUsableWithObject("EmblemaMinisterio");
            emblemaSibilante.GetComponent<FadeOutScript>().SetInmediate();
        }

        // The count covers every point, so any Sibilante component shows the same mirror state.
        // Only at 4 does the mirror become interactive and the stone stop being so.
        int cont = 0;
        for (int i = 1; i <= 4; i++)
        {
            if ("ACTIVADO".Equals(Settings.sceneryObjects["Sibilante" + i].Status))
                cont++;
        }

        espejo.objetoEscenario.GetComponent<tk2dSprite>().SetSprite(spritesEspejo[cont]);
        espejo.SetInteractiveOnScenery(cont == 4);

        espejoPiedra.objetoEscenario.GetComponent<tk2dSprite>().SetSprite(spritesEspejo[cont + 1]);
        espejoPiedra.SetInteractiveOnScenery(cont != 4);
    }

    public void UsarEmblema()
    {
        StartCoroutine(UsarEmblemaSub());
    }

    private IEnumerator UsarEmblemaSub()
    {
        Globals.SetIdleAuto(emblemaSibilante.transform.position);
        yield return new WaitForSeconds(0.3f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");
        yield return new WaitForSeconds(0.5f);
        emblema.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        emblema.GetComponent<tk2dSpriteAnimator>().Play();
        SoundManager.PlayOneShot("event:/FX/Objetos/EmblemaMinisteriosUsar", true);
        yield return new WaitForSeconds(4.7f);
        emblema.GetComponent<FadeOutScript>().SetInmediate();
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdle();
        SoundManager.PlayOneShot("event:/FX/Interfaz/AvancePuzzle", true);
        emblemaSibilante.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        Globals.SetIdleAuto(espejo.transform.position);
        // The camera moves by the offset from the walker to the mirror, and the coroutine waits
        // for that move to end before the stone fades.
        var valueX = espejo.transform.position.x - Globals.caminante.transform.position.x;
        var valueY = espejo.transform.position.y - Globals.caminante.transform.position.y;
        Globals.moveCamScript.Move(new Vector2(valueX, valueY), 1.5f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);

        SoundManager.PlayOneShot("event:/FX/Escenarios/Tundra/DesintegrarPiedra", true);
        espejo.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(1.5f);
        // A second move of (0, 0.25) follows once the mirror fade has had 1.5 seconds.
        Globals.moveCamScript.Move(new Vector2(0, 0.25f), 1.5f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);

        Globals.abortAction = false;
        // This point's status is set before the recount, so the new activation is included in it.
        // espejoPiedra is marked "DESCUBIERTO".
        Settings.sceneryObjects[sibilante.objectName].SetStatus("ACTIVADO", true, true);
        Settings.sceneryObjects[espejoPiedra.objectName].SetStatus("DESCUBIERTO", true, true);
        sibilante.objetoEscenarioScript.SetUsableWithObject(null);
        int cont = 0;
        for (int i = 1; i <= 4; i++)
        {
            if ("ACTIVADO".Equals(Settings.sceneryObjects["Sibilante" + i].Status))
                cont++;
        }
        espejo.objetoEscenario.GetComponent<tk2dSprite>().SetSprite(spritesEspejo[cont]);
        // The mirror was faded out above, so it is made visible at once with its new sprite.
        espejo.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
        espejo.SetInteractiveOnScenery(cont == 4);

        espejoPiedra.objetoEscenario.GetComponent<tk2dSprite>().SetSprite(spritesEspejo[cont + 1]);
        espejoPiedra.SetInteractiveOnScenery(cont != 4);

        sibilante.objetoEscenarioScript.doing = false;
        sibilante.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
