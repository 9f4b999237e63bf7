/*
 * Rotates a lighthouse beam through four directions and draws the matching button, beam and window
 * sprites. The button's status in Settings.sceneryObjects holds the direction, the interruptor
 * status says whether power is on, and the generator status picks the beam tint. Refresh redraws
 * from those statuses and is called from GeneradorFaroScript.Refresh, so a change of switch or
 * generator also redraws the beam. UsarSub advances the direction one step per use, but only while
 * the switch status is ENCENDIDO; otherwise the walker plays a refusal. Every path of UsarSub ends
 * by releasing the interaction and navigation locks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotonFaroScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript boton;
    public ObjetoScript generador;
    public ObjetoScript interruptor;
    public tk2dSprite sprite;
    public GameObject luzNorte;
    public GameObject luzEste;
    public GameObject luzSur;
    public GameObject luzOeste;
    public tk2dSprite luzVentanas;
    public SpriteMask mascara;

    /// <summary>
    /// Registers the button with a default direction of NORTE if it has no entry yet; an existing
    /// status is kept.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(boton.objectName))
        {
            Settings.sceneryObjects.Add(boton.objectName, new ObjetoEstado("NORTE"));
        }
    }

    /// <summary>
    /// Only registers statuses; redrawing is left to Refresh.
    /// </summary>
    public void Reset()
    {
        RegisterStatus();
        boton.RegisterStatus();
        generador.RegisterStatus();
        interruptor.RegisterStatus();
    }

    public void Refresh()
    {
        RefreshButton();
        RefreshLights();
    }

    /// <summary>
    /// All four beams are hidden first, so at most one is shown afterwards.
    /// </summary>
    private void RefreshLights()
    {
        luzNorte.GetComponent<MeshRenderer>().enabled = false;
        luzEste.GetComponent<MeshRenderer>().enabled = false;
        luzSur.GetComponent<MeshRenderer>().enabled = false;
        luzOeste.GetComponent<MeshRenderer>().enabled = false;
        // With the switch in any status other than ENCENDIDO, no beam is shown, the windows use
        // the unlit sprite and the mask is disabled.
        if (Settings.sceneryObjects[interruptor.objectName].Status.Equals("ENCENDIDO"))
        {
            mascara.enabled = true;
            if (Settings.sceneryObjects[boton.objectName].Status.Equals("NORTE"))
            {
                // Each direction follows the same rule: generator status COMBINADO_CON_ILAMPARA
                // gives this tint and the FaroLuzVioleta window sprite, and any other status gives
                // white and FaroLuzBlanca; alpha is 0.875 in both cases.
                if (Settings.sceneryObjects[generador.objectName].Status.Equals("COMBINADO_CON_ILAMPARA"))
                {
                    luzNorte.GetComponent<ColorDinamico>().color = new Color(0.655f, 0.388f, 0.835f, 0.875f);
                    luzVentanas.SetSprite("FaroLuzVioleta");
                }
                else
                {
                    luzNorte.GetComponent<ColorDinamico>().color = new Color(1, 1, 1, 0.875f);
                    luzVentanas.SetSprite("FaroLuzBlanca");
                }
                luzNorte.GetComponent<MeshRenderer>().enabled = true;
            }
            else if (Settings.sceneryObjects[boton.objectName].Status.Equals("ESTE"))
            {
                if (Settings.sceneryObjects[generador.objectName].Status.Equals("COMBINADO_CON_ILAMPARA"))
                {
                    luzEste.GetComponent<ColorDinamico>().color = new Color(0.655f, 0.388f, 0.835f, 0.875f);
                    luzVentanas.SetSprite("FaroLuzVioleta");
                }
                else
                {
                    luzEste.GetComponent<ColorDinamico>().color = new Color(1, 1, 1, 0.875f);
                    luzVentanas.SetSprite("FaroLuzBlanca");
                }
                luzEste.GetComponent<MeshRenderer>().enabled = true;
            }
            else if (Settings.sceneryObjects[boton.objectName].Status.Equals("SUR"))
            {
                if (Settings.sceneryObjects[generador.objectName].Status.Equals("COMBINADO_CON_ILAMPARA"))
                {
                    luzSur.GetComponent<ColorDinamico>().color = new Color(0.655f, 0.388f, 0.835f, 0.875f);
                    luzVentanas.SetSprite("FaroLuzVioleta");
                }
                else
                {
                    luzSur.GetComponent<ColorDinamico>().color = new Color(1, 1, 1, 0.875f);
                    luzVentanas.SetSprite("FaroLuzBlanca");
                }
                luzSur.GetComponent<MeshRenderer>().enabled = true;
            }
            else if (Settings.sceneryObjects[boton.objectName].Status.Equals("OESTE"))
            {
                if (Settings.sceneryObjects[generador.objectName].Status.Equals("COMBINADO_CON_ILAMPARA"))
                {
                    luzOeste.GetComponent<ColorDinamico>().color = new Color(0.655f, 0.388f, 0.835f, 0.875f);
                    luzVentanas.SetSprite("FaroLuzVioleta");
                }
                else
                {
                    luzOeste.GetComponent<ColorDinamico>().color = new Color(1, 1, 1, 0.875f);
                    luzVentanas.SetSprite("FaroLuzBlanca");
                }
                luzOeste.GetComponent<MeshRenderer>().enabled = true;
            }
        }
        else
        {
            luzVentanas.SetSprite("FaroLuzApagada");
            mascara.enabled = false;
        }
    }

    /// <summary>
    /// Draws the button only while powered; with the switch off, the sprite is left as it was last
    /// set.
    /// </summary>
    private void RefreshButton()
    {
        if (Settings.sceneryObjects[interruptor.objectName].Status.Equals("ENCENDIDO"))
        {
            if (Settings.sceneryObjects[boton.objectName].Status.Equals("NORTE"))
            {
                sprite.SetSprite("BotonFaroNorte");
            }
            else if (Settings.sceneryObjects[boton.objectName].Status.Equals("ESTE"))
            {
                sprite.SetSprite("BotonFaroEste");
            }
            else if (Settings.sceneryObjects[boton.objectName].Status.Equals("SUR"))
            {
                sprite.SetSprite("BotonFaroSur");
            }
            else if (Settings.sceneryObjects[boton.objectName].Status.Equals("OESTE"))
            {
                sprite.SetSprite("BotonFaroOeste");
            }
        }
    }

    public void Usar()
    {
        StartCoroutine(UsarSub());
    }

    private IEnumerator UsarSub()
    {
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.3f);
        // The camera is raised only when the power is on, and the matching move back at the end
        // checks the same status.
        if (Settings.sceneryObjects[interruptor.objectName].Status.Equals("ENCENDIDO"))
        {
            Globals.moveCamScript.Move(new Vector2(0,0.8f));
            yield return new WaitWhile(() => Globals.moveCamScript.IsActive());
            yield return new WaitForSeconds(0.5f);
        }
        Globals.caminanteAnimator.Play("InteractUp");
        yield return new WaitForSeconds(0.45f);
        // Cycle order: NORTE, ESTE, SUR, OESTE, then back to NORTE. A status outside these four is
        // left unchanged, though the sounds and redraw still run.
        if (Settings.sceneryObjects[interruptor.objectName].Status.Equals("ENCENDIDO"))
        {
            if (Settings.sceneryObjects[boton.objectName].Status.Equals("NORTE"))
            {
                Settings.sceneryObjects[boton.objectName].SetStatus("ESTE", true, true);
            }
            else if (Settings.sceneryObjects[boton.objectName].Status.Equals("ESTE"))
            {
                Settings.sceneryObjects[boton.objectName].SetStatus("SUR", true, true);
            }
            else if (Settings.sceneryObjects[boton.objectName].Status.Equals("SUR"))
            {
                Settings.sceneryObjects[boton.objectName].SetStatus("OESTE", true, true);
            }
            else if (Settings.sceneryObjects[boton.objectName].Status.Equals("OESTE"))
            {
                Settings.sceneryObjects[boton.objectName].SetStatus("NORTE", true, true);
            }
            SoundManager.PlayOneShot("event:/FX/Escenarios/Faro/FaroBoton");
            // The button sprite updates at once, but the beam is redrawn only after the one-second
            // wait and the rotation sound, so the beam turns after the click.
            RefreshButton();
            Globals.SetIdle();
            yield return new WaitForSeconds(1);
            SoundManager.PlayOneShot("event:/FX/Escenarios/Faro/FaroGirar");
            RefreshLights();
            yield return new WaitForSeconds(0.45f);
        }
        else
        {
            // Without power the direction is not changed; the walker plays Denying, then
            // SadHeadFront.
            yield return new WaitForSeconds(0.25f);
            Globals.caminanteAnimator.Play("Denying");
            yield return new WaitForSeconds(1);
            Globals.caminanteAnimator.Play("SadHeadFront");
            yield return new WaitForSeconds(0.6f);
            Globals.SetIdle();
        }
        if (Settings.sceneryObjects[interruptor.objectName].Status.Equals("ENCENDIDO"))
        {
            Globals.moveCamScript.Move(new Vector2(0,0.25f));
            yield return new WaitWhile(() => Globals.moveCamScript.IsActive());
        }
        // Hands control back, so the object can be used again and the walker can move.
        boton.objetoEscenarioScript.doing = false;
        boton.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
