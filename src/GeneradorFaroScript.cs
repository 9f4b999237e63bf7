/*
 * Holds the generator's three states and the lamp that can be placed in it. Status "" is the
 * closed door with a usar action. Abrir sets ABIERTO, which opens the door and accepts
 * LamparaNocturna. UsarLamparaNocturna moves the lamp from the inventory and sets
 * COMBINADO_CON_ILAMPARA, which offers coger; CogerLamparaNocturna returns it and goes back to
 * ABIERTO. Refresh draws the door and sprite from these statuses and the switch, sets the
 * available actions, then refreshes BotonFaroScript so the beam tint follows the generator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GeneradorFaroScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript generador;
    public ObjetoScript boton;
    public ObjetoScript interruptor;
    public tk2dSprite sprite;
    public MeshRenderer puertaCerrada;
    public MeshRenderer puertaAbierta;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(generador.objectName))
        {
            Settings.sceneryObjects.Add(generador.objectName, new ObjetoEstado(""));
        }
    }

    /// <summary>
    /// Only registers statuses; drawing is done by Refresh.
    /// </summary>
    public void Reset()
    {
        RegisterStatus();
        generador.RegisterStatus();
        boton.RegisterStatus();
        interruptor.RegisterStatus();
    }

    public void Refresh()
    {
        // A status matching none of the three branches leaves door, sprite and actions unchanged,
        // but the button is still refreshed.
        if (Settings.sceneryObjects[generador.objectName].Status.Equals(""))
        {
            puertaCerrada.enabled = true;
            puertaAbierta.enabled = false;
            sprite.SetSprite("GeneradorOff");
            generador.objetoEscenarioScript.AddAction("usar");
            generador.objetoEscenarioScript.RemoveAction("coger");
            generador.objetoEscenarioScript.SetUsableWithObject(null);
        }
        else if (Settings.sceneryObjects[generador.objectName].Status.Equals("ABIERTO"))
        {
            puertaCerrada.enabled = false;
            puertaAbierta.enabled = true;
            // Once the door is open, the generator sprite shows On only while the switch status is
            // ENCENDIDO.
            if (Settings.sceneryObjects[interruptor.objectName].Status.Equals("ENCENDIDO"))
            {
                sprite.SetSprite("GeneradorOn");
            }
            else
            {
                sprite.SetSprite("GeneradorOff");
            }
            generador.objetoEscenarioScript.RemoveAction("usar");
            generador.objetoEscenarioScript.RemoveAction("coger");
            generador.objetoEscenarioScript.SetUsableWithObject("LamparaNocturna");
        }
        else if (Settings.sceneryObjects[generador.objectName].Status.Equals("COMBINADO_CON_ILAMPARA"))
        {
            puertaCerrada.enabled = false;
            puertaAbierta.enabled = true;
            if (Settings.sceneryObjects[interruptor.objectName].Status.Equals("ENCENDIDO"))
            {
                sprite.SetSprite("GeneradorVioletaOn");
            }
            else
            {
                sprite.SetSprite("GeneradorVioletaOff");
            }
            generador.objetoEscenarioScript.RemoveAction("usar");
            generador.objetoEscenarioScript.AddAction("coger");
            generador.objetoEscenarioScript.SetUsableWithObject(null);
        }
        // This is the last step because BotonFaroScript.RefreshLights reads the generator status
        // that was just set.
        boton.GetComponent<BotonFaroScript>().Refresh();
    }

    public void Abrir()
    {
        StartCoroutine(AbrirSub());
    }

    private IEnumerator AbrirSub()
    {
        Globals.SetIdleRight();
        yield return new WaitForSeconds(0.3f);
        Globals.caminanteAnimator.Play("Interact");
        yield return new WaitForSeconds(0.45f);
        // The status is stored before Refresh so the redraw shows the open door.
        Settings.sceneryObjects[generador.objectName].SetStatus("ABIERTO", true, true);
        SoundManager.PlayOneShot("event:/FX/Escenarios/Faro/AbrirPanel");
        Refresh();
        yield return new WaitForSeconds(0.45f);
        Globals.SetIdle();
        generador.objetoEscenarioScript.doing = false;
        generador.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    public void UsarLamparaNocturna()
    {
        StartCoroutine(UsarLamparaNocturnaSub());
    }

    private IEnumerator UsarLamparaNocturnaSub()
    {
        Globals.SetIdleRight();
        yield return new WaitForSeconds(0.3f);
        // The camera rises only with power on, so the beam change can be seen; the move back below
        // checks the same status.
        if (Settings.sceneryObjects[interruptor.objectName].Status.Equals("ENCENDIDO"))
        {
            Globals.moveCamScript.Move(new Vector2(0, 0.8f));
            yield return new WaitWhile(() => Globals.moveCamScript.IsActive());
            yield return new WaitForSeconds(0.5f);
        }
        Globals.caminanteAnimator.Play("Giving");
        yield return new WaitForSeconds(0.75f);
        // The lamp leaves the inventory and enters the generator in the same step; Refresh then
        // switches the beam to the violet variant when powered.
        Settings.inventoryObjects.Remove("LamparaNocturna");
        Settings.sceneryObjects[generador.objectName].SetStatus("COMBINADO_CON_ILAMPARA", true, true);
        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SoltarObjeto");
        Refresh();
        yield return new WaitForSeconds(0.5f);
        if (Settings.sceneryObjects[interruptor.objectName].Status.Equals("ENCENDIDO"))
        {
            Globals.SetIdle();
            Globals.moveCamScript.Move(new Vector2(0, 0.25f));
            yield return new WaitWhile(() => Globals.moveCamScript.IsActive());
        }
        else
        {
            Globals.SetIdle();
        }
        generador.objetoEscenarioScript.doing = false;
        generador.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    public void CogerLamparaNocturna()
    {
        StartCoroutine(CogerLamparaNocturnaSub());
    }

    private IEnumerator CogerLamparaNocturnaSub()
    {
        Globals.SetIdleRight();
        yield return new WaitForSeconds(0.3f);
        // Example: if inventoryMax is 6 and the inventory holds 6 objects, the lamp stays in the
        // generator and the inventory-full message is shown instead.
        if (Settings.inventoryObjects.Count < Globals.inventoryMax)
        {
            Globals.caminanteAnimator.Play("Taking");
            yield return new WaitForSeconds(0.45f);
            Settings.inventoryObjects.Add("LamparaNocturna");
            Settings.sceneryObjects[generador.objectName].SetStatus("ABIERTO", true, true);
            SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SeleccionarObjeto");
            Refresh();
            yield return new WaitForSeconds(0.8f);
        }
        else
        {
            Globals.caminanteAnimator.Play("Taking/Error");
            // Shows the first entry of the text table for the inventory-full key on the
            // identification panel, which is hidden again after about 2.4 seconds.
            Globals.textoIdentificacion.GetComponent<TextMesh>().text = Globals.GetTexts("text:/INVENTARIO_LLENO", null)[0, 0];
            Globals.interfazIdentificacion.SetActive(true);
            SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/InventarioLLeno");
            yield return new WaitForSeconds(1.8f);
            Globals.SetIdle();
            Globals.caminanteAnimator.Play("SadHeadFront");
            yield return new WaitForSeconds(0.6f);
            Globals.interfazIdentificacion.SetActive(false);
        }
        // Runs on both branches before the locks are released.
        Globals.SetIdle();
        generador.objetoEscenarioScript.doing = false;
        generador.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
