/*
 * Walks the walker across a bridge to one of the posMirador or posCenador points. On
 * "Antano/Mirador/Exterior" it goes to posPuente and then to posCenador. Elsewhere it goes to
 * posMirador if the walker is left of this object and to posCenador otherwise, then releases the
 * locks.
 */
using System.Collections;
using UnityEngine;

public class PuenteArcoirisScript : MonoBehaviour
{
    public ObjetoEscenarioScript objetoEscenarioScript;
    public Transform posMirador, posPuente, posCenador;

    public void Execute()
    {
        StartCoroutine(ExecuteSub());
    }

    IEnumerator ExecuteSub()
    {
        if (Settings.scenery.Equals("Antano/Mirador/Exterior"))
        {
            NavegacionScript.objectPos = posPuente.transform.position;
            NavegacionScript.gotoObject = true;
            NavegacionScript.autoNavigation = true;
            // The first leg must finish before objectPos is changed for the second.
            yield return new WaitWhile(() => NavegacionScript.autoNavigation);
            NavegacionScript.objectPos = posCenador.transform.position;
        }
        else if (Globals.caminante.transform.position.x < transform.position.x)
        {
            NavegacionScript.objectPos = posMirador.transform.position;
        }
        else
        {
            NavegacionScript.objectPos = posCenador.transform.position;
        }

        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);

        objetoEscenarioScript.doing = false;
        objetoEscenarioScript.ready = true;
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
    }
}
