/*
 * Lets the walker lift a lamp by telekinesis and drag it with the mouse. Take starts a coroutine
 * that moves the lamp onto the interface layer and sets doing, after which Update moves the lamp
 * to the cursor on every frame. Clicking over collider2d places it: the lamp is marked RECOGIDO,
 * and the right streetlamp becomes APAGADA and usable with SemillaLuz. Clicking anywhere else
 * drops the lamp. Both outcomes end in ResetCandil, which puts the lamp back and returns control.
 */
using System.Collections;
using UnityEngine;

public class CandilScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript candil;
    public ObjetoScript farola;
    public tk2dSprite spriteFarola;
    public Collider2D collider2d;

    /// <summary>
    /// Position of this component, captured in Awake; ResetCandil moves the lamp back to it.
    /// </summary>
    private Vector3 basePosition;

    private Vector3 posCandil;
    private Vector3 posMouse;

    private bool doing;

    private FadeBetweenColors fadeScript;

    /// <summary>
    /// Makes the pickup sound play only once per drag; ResetCandil clears it.
    /// </summary>
    private bool playing;

    public void RegisterStatus()
    {
        // Entries are added only when they are missing, so saved statuses are kept; the lamp
        // starts with an empty status and the streetlamp starts as INCOMPLETO.
        if (!Settings.sceneryObjects.ContainsKey(candil.objectName))
        {
            Settings.sceneryObjects.Add(candil.objectName, new ObjetoEstado("", true));
        }

        if (!Settings.sceneryObjects.ContainsKey("FarolaMaranaDerecha"))
        {
            Settings.sceneryObjects.Add("FarolaMaranaDerecha", new ObjetoEstado("INCOMPLETO", true));
        }
    }

    public void Reset()
    {
        RegisterStatus();

        // Only RECOGIDO hides the lamp; any other status shows it and makes it interactive.
        if ("RECOGIDO".Equals(Settings.sceneryObjects[candil.objectName].Status))
        {
            candil.SetInteractiveAndVisibleOnScenery(false);
        }
        else
        {
            candil.SetInteractiveAndVisibleOnScenery(true);
        }
    }

    private void Awake()
    {
        doing = false;
        fadeScript = candil.objetoEscenario.GetComponent<FadeBetweenColors>();

        basePosition = transform.position;
    }

    //-----------------------------
    // Update is called once per frame
    //-----------------------------
    void Update()
    {
        if (doing)
        {
            if (!playing)
            {
                playing = true;

                SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SeleccionarObjeto");
            }

            posMouse = Globals.GetMousePosition();
            posCandil = candil.transform.position;
            // Only x and y follow the mouse; the lamp keeps its own z.
            posCandil.x = posMouse.x;
            posCandil.y = posMouse.y;
            candil.transform.position = posCandil;

            // Activamos el resaltado entre colores si el ratón está sobre el colisionador
            if (collider2d.OverlapPoint(posMouse))
            {
                // The highlight is shown only while the cursor is over the target collider.
                fadeScript.enabled = true;

                if (InputManager.MouseLeftClick())
                {
                    SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SoltarObjeto");

                    fadeScript.enabled = false;
                    fadeScript.Start();

                    doing = false;

                    // Placing the lamp changes the streetlamp's status, usable item and sprite
                    // together, and hides the lamp before resetting it.
                    Settings.sceneryObjects[candil.objectName].SetStatus("RECOGIDO", true);
                    Settings.sceneryObjects["FarolaMaranaDerecha"].SetStatus("APAGADA", true);

                    farola.objetoEscenarioScript.SetUsableWithObject("SemillaLuz");

                    spriteFarola.SetSprite("FarolaMaranaApagada(7aMAR)");

                    candil.SetInteractiveAndVisibleOnScenery(false);
                    
                    ResetCandil();
                }
            }
            else
            {
                fadeScript.enabled = false;
                fadeScript.Start();

                if (InputManager.MouseLeftClick())
                {
                    // A click outside the target drops the lamp without changing any status and
                    // leaves it interactive.
                    SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SoltarObjeto");

                    doing = false;
                    candil.SetInteractiveOnScenery(true);

                    ResetCandil();
                }
            }            
        }
    }

    //-----------------------------
    // Muestra el cursor de telekinesis al lado del objeto para poder arrastrarlo hasta la farola
    //-----------------------------
    public void Take()
    {
        StartCoroutine(TakeSub());
    }

    IEnumerator TakeSub()
    {
        // Waits 0.3 s after idling the walker, then starts the telekinesis sound and animation and
        // hides the pointer. doing is set last, so Update starts dragging only once the lamp is on
        // the Interfaz layer.
        Globals.SetIdle();

        yield return new WaitForSeconds(0.3f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Front");

        Globals.punteroScript.SetVisible(false);

        candil.SetInteractiveOnScenery(false);

        candil.objetoEscenario.GetComponent<MeshRenderer>().sortingLayerName = "Interfaz";
        candil.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 1;
        candil.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("FarolTelekinesis(8MAR)");

        candil.objetoEscenario.GetComponent<ObjetoLevitacionScript>().enabled = true;

        doing = true;
    }

    //-----------------------------
    // Restaura el candil a su posición original
    //-----------------------------
    private void ResetCandil()
    {
        // Undoes what TakeSub set up: pointer, sorting layer, sprite, levitation, position and
        // sound. It then restores navigation and marks the lamp object as not busy and ready.
        Globals.punteroScript.SetVisible(true);

        candil.objetoEscenario.GetComponent<MeshRenderer>().sortingLayerName = "PersonajesYObjetos";
        candil.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 0;
        candil.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("FarolSuelo(8MAR)");

        candil.objetoEscenario.GetComponent<ObjetoLevitacionScript>().enabled = false;

        candil.transform.position = basePosition;

        playing = false;

        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

        Globals.SetIdle();

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        candil.objetoEscenarioScript.doing = false;
        candil.objetoEscenarioScript.ready = true;
    }
}
