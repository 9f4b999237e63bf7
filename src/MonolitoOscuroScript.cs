/*
 * Raises a fallen monolith with a balloon and, once it is raised, lets chalk be used on a blocked
 * entrance. Statuses are registered for both objects, but only the monolith's
 * "COMBINADO_CON_IGLOBO" status decides which state Reset rebuilds. UsarGlobo plays the lift and
 * then applies the same raised state that Reset uses. Positions, sorting and usable objects must
 * therefore match between the two.
 */
using System.Collections;
using UnityEngine;

public class MonolitoOscuroScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript monolito;
    public ObjetoScript entradaBloqueada;
    public Collider2D pathCollider;
    public GameObject globo;

    public void RegisterStatus()
    {
        // Each entry is added with an empty status only when missing, so a status already saved
        // survives.
        if (!Settings.sceneryObjects.ContainsKey(monolito.objectName))
            Settings.sceneryObjects.Add(monolito.objectName, new ObjetoEstado("", false));

        if (!Settings.sceneryObjects.ContainsKey(entradaBloqueada.objectName))
            Settings.sceneryObjects.Add(entradaBloqueada.objectName, new ObjetoEstado("", false));
    }

    public void Reset()
    {
        RegisterStatus();
        monolito.RegisterStatus();
        entradaBloqueada.RegisterStatus();

        // In the raised state the monolith sits at y 1.36, which is the fallen y 0.16 plus the 1.2
        // lift applied in UsarGloboSub. Its navigation point moves from y -0.44 to 0.
        if ("COMBINADO_CON_IGLOBO".Equals(Settings.sceneryObjects[monolito.objectName].Status))
        {
            monolito.transform.localPosition = new Vector3(
                -2.755f,
                1.36f,
                0);
            monolito.objetoEscenarioScript.navigationPoint.transform.localPosition = new Vector3(
                -2.755f,
                0,
                0);
            // When raised, the monolith goes on the character layer with low orders (1 for the
            // sprite, 2 for effects and aura). When fallen, it stays on the scenery layer at order
            // 13 with effects and aura at -1.
            monolito.objetoEscenario.GetComponent<MeshRenderer>().sortingLayerName = "PersonajesYObjetos";
            monolito.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = 1;
            monolito.objetoEscenarioScript.efectos.GetComponent<tk2dSprite>().SortingOrder = 2;
            monolito.objetoEscenarioScript.aura.GetComponent<tk2dSprite>().SortingOrder = 2;
            monolito.objetoEscenarioScript.SetUsableWithObject(null);
            monolito.GetComponent<ObjetoLevitacionScript>().enabled = true;
            // pathCollider is off while the monolith is raised and on while it lies fallen.
            pathCollider.enabled = false;
            globo.GetComponent<FadeInScript>().SetInmediate();
            // Chalk is usable on the entrance only in the raised state. The fallen state clears it
            // with null and instead accepts the balloon on the monolith.
            entradaBloqueada.objetoEscenarioScript.SetUsableWithObject("TizaOnirica");
        }
        else
        {
            monolito.transform.localPosition = new Vector3(
                -2.755f,
                0.16f,
                0);
            monolito.objetoEscenarioScript.navigationPoint.transform.localPosition = new Vector3(
                -2.755f,
                -0.44f,
                0);
            monolito.objetoEscenario.GetComponent<MeshRenderer>().sortingLayerName = "Escenario";
            monolito.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = 13;
            monolito.objetoEscenarioScript.efectos.GetComponent<tk2dSprite>().SortingOrder = -1;
            monolito.objetoEscenarioScript.aura.GetComponent<tk2dSprite>().SortingOrder = -1;
            monolito.objetoEscenarioScript.SetUsableWithObject("GloboAerostatico");
            monolito.GetComponent<ObjetoLevitacionScript>().enabled = false;
            pathCollider.enabled = true;
            globo.GetComponent<FadeOutScript>().SetInmediate();
            entradaBloqueada.objetoEscenarioScript.SetUsableWithObject(null);
        }
    }

    public void UsarGlobo()
    {
        StartCoroutine(UsarGloboSub());
    }

    private IEnumerator UsarGloboSub()
    {
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.3f);
        // Sorting is switched before the lift, so the monolith is already drawn on the character
        // layer as it rises.
        monolito.objetoEscenario.GetComponent<MeshRenderer>().sortingLayerName = "PersonajesYObjetos";
        monolito.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = 1;
        monolito.objetoEscenarioScript.efectos.GetComponent<tk2dSprite>().SortingOrder = 2;
        monolito.objetoEscenarioScript.aura.GetComponent<tk2dSprite>().SortingOrder = 2;
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");
        yield return new WaitForSeconds(0.5f);

        globo.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1f);

        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdleUp();

        SoundManager.PlayOneShot("event:/FX/Escenarios/ZonaQue/LevantarMonolitoCaido", true);
        // MovingScript runs from the current local position to a point 1.2 units higher and is
        // left on for 2 seconds. Starting from 0.16, the monolith ends at 1.36, which matches
        // Reset.
        MovingScript script = monolito.GetComponent<MovingScript>();
        script.from = monolito.transform.localPosition;
        script.to = script.from + new Vector2(0, 1.2f);
        script.enabled = true;
        yield return new WaitForSeconds(2f);
        script.enabled = false;
        monolito.GetComponent<ObjetoLevitacionScript>().enabled = true;

        // After the move, the status, navigation point, usable objects and path collider are set
        // to the raised state from Reset. The balloon is then removed from the inventory, so it
        // can only be used once.
        Settings.sceneryObjects[monolito.objectName].SetStatus("COMBINADO_CON_IGLOBO", true, true);
        monolito.objetoEscenarioScript.navigationPoint.transform.localPosition = new Vector3(
            -2.755f,
            0,
            0);
        monolito.objetoEscenarioScript.SetUsableWithObject(null);
        entradaBloqueada.objetoEscenarioScript.SetUsableWithObject("TizaOnirica");
        pathCollider.enabled = false;

        Settings.inventoryObjects.Remove("GloboAerostatico");

        monolito.objetoEscenarioScript.doing = false;
        monolito.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
