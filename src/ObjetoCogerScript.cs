/*
 * Plays the pick-up sequence for a scenery object as a coroutine. When the inventory has room, it
 * adds the object's inventory id to Settings.inventoryObjects and then removes or hides the
 * object; when it is full, it plays an error sequence instead. Both branches end by clearing the
 * owner's doing flag and restoring ready, navigation and interaction, so the walker is not left
 * locked. Execute must run after Start, which fetches the ObjetoEscenarioScript this sequence
 * uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjetoCogerScript : MonoBehaviour {
    public string inventoryId;
    public bool destroy;

    private ObjetoEscenarioScript objetoEscenarioScript;

    void Awake()
    {
        // A null or empty id falls back to the parent ObjetoScript's objectName.
        if (inventoryId == null || inventoryId.Equals(""))
            inventoryId = GetComponentInParent<ObjetoScript>().objectName;
    }

    void Start()
    {
        objetoEscenarioScript = GetComponent<ObjetoEscenarioScript>();
    }

    public void Execute()
    {
        StartCoroutine(ExecuteSub());
    }

    IEnumerator ExecuteSub()
    {
        // Faces the walker toward the object: a positive x difference means the object is on its
        // right.
        if (transform.position.x - Globals.caminante.transform.position.x > 0)
            Globals.SetIdleRight();
        else
            Globals.SetIdleLeft();

        // Room check: with inventoryMax 10, a count of 9 passes and a count of 10 takes the error
        // branch.
        if (Settings.inventoryObjects.Count < Globals.inventoryMax)
        {
            yield return new WaitForSeconds(0.3f);
            objetoEscenarioScript.aura.SetActive(true);
            objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;

            Globals.caminanteAnimator.Play("Taking");

            yield return new WaitForSeconds(0.45f);
            SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/CogerObjeto");
            objetoEscenarioScript.efectos.SetActive(true);
            objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EfectoCogerObjeto");

            GetComponent<FadeOutScript>().enabled = true;
            objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;
            
            yield return new WaitForSeconds(0.7f);
            objetoEscenarioScript.efectos.SetActive(false);
            objetoEscenarioScript.aura.SetActive(false);
            // The id is added only after the effects finish, 1.45 s into the sequence (0.3 + 0.45
            // + 0.7).
            Settings.inventoryObjects.Add(inventoryId);

            yield return new WaitForSeconds(0.5f);
            Globals.SetIdle();

            // Only a successful pick-up requests an autosave.
            Settings.autosave = true;
            objetoEscenarioScript.doing = false;
            objetoEscenarioScript.ready = true;
            NavegacionScript.navigation = true;
            InterfacesCaminanteScript.interactionLock = false;
            // Destroying removes the whole parent object; otherwise the object stays in the scene,
            // hidden and not interactive.
            if (destroy)
                Destroy(transform.parent.gameObject);
            else
                objetoEscenarioScript.SetInteractiveAndVisibleOnScenery(false);
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
            Globals.caminanteAnimator.Play("Taking/Error");
            Globals.textoIdentificacion.GetComponent<TextMesh>().text = Globals.GetTexts("text:/INVENTARIO_LLENO")[0, 0];
            Globals.interfazIdentificacion.SetActive(true);
            SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/InventarioLLeno");

            yield return new WaitForSeconds(1.8f);
            Globals.SetIdle();
            Globals.caminanteAnimator.Play("SadHeadFront");

            yield return new WaitForSeconds(0.6f);
            Globals.interfazIdentificacion.SetActive(false);
            objetoEscenarioScript.doing = false;
            objetoEscenarioScript.ready = true;
            NavegacionScript.navigation = true;
            InterfacesCaminanteScript.interactionLock = false;
        }
    }
}
