/*
 * Lets the player lift the espejoTirado object with telekinesis, drag it with the mouse and drop
 * it onto collider2d, which swaps it for espejo. Take starts TakeSub, which moves the object to
 * the Interfaz sorting layer and then sets doing. From then on, Update moves the object to the
 * mouse every frame until a left click ends the drag. A click inside collider2d stores RECOGIDO in
 * Settings.sceneryObjects and shows espejo. A click elsewhere only hands the object back. Both
 * paths end in ResetEspejoTirado, and Reset rebuilds the same visible state from the stored
 * status.
 */
using UnityEngine;
using System.Collections;

public class EspejoTiradoScript : MonoBehaviour, IObjetoDinamico
{
	public ObjetoScript espejoTirado;
	public ObjetoScript espejo;

    public tk2dSprite idolo;

    public Collider2D collider2d;
    /// <summary>
    /// Position that ResetEspejoTirado writes back to espejoTirado after every drag. Awake takes it
    /// from this component's own transform.
    /// </summary>
    private Vector3 basePosition;

    private Vector3 posEspejoTirado, posMouse;
    /// <summary>
    /// True while a drag is active. The last step of TakeSub sets it, and either click branch in
    /// Update clears it.
    /// </summary>
    private bool doing = false;

    private FadeBetweenColors fadeScript;

    /// <summary>
    /// Makes the pick-up sound play once per drag. ResetEspejoTirado clears it.
    /// </summary>
    private bool playing;

    public void RegisterStatus()
    {
		// Adds the default entry (empty status) only when the key is missing, so a status already
		// stored, such as RECOGIDO, survives a Reset.
		if (!Settings.sceneryObjects.ContainsKey(espejoTirado.objectName))
        {
			Settings.sceneryObjects.Add(espejoTirado.objectName, new ObjetoEstado("", true));
        }
    }

    public void Reset()
    {
        RegisterStatus();
		espejoTirado.RegisterStatus();
		espejo.RegisterStatus();

		// Equals is called on the literal, so a null Status counts as not picked up and falls to
		// the else branch.
		if ("RECOGIDO".Equals(Settings.sceneryObjects[espejoTirado.objectName].Status))
        {
			espejoTirado.SetInteractiveAndVisibleOnScenery(false);
			espejo.SetInteractiveAndVisibleOnScenery(true);
            idolo.SetSprite("Idolo");
        }
        else
        {
			espejoTirado.SetInteractiveAndVisibleOnScenery(true);
			espejo.SetInteractiveAndVisibleOnScenery(false);
            idolo.SetSprite("IdoloOff");
        }
    }

    private void Awake()
    {
        doing = false;
		fadeScript = espejoTirado.objetoEscenario.GetComponent<FadeBetweenColors>();
        basePosition = transform.position;
    }

    void Update()
    {
        if (doing)
        {
            if (!playing)
            {
                playing = true;
                SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SeleccionarObjeto", true);
            }

            posMouse = Globals.GetMousePosition();
			posEspejoTirado = espejoTirado.transform.position;
            // Only x and y follow the mouse; z keeps the object's existing depth.
            posEspejoTirado.x = posMouse.x;
            posEspejoTirado.y = posMouse.y;
			espejoTirado.transform.position = posEspejoTirado;
            // The object sits at the mouse, so testing the mouse point against collider2d tests
            // where it would be dropped. The fade runs only while hovering there.
            if (collider2d.OverlapPoint(posMouse))
            {
                fadeScript.enabled = true;
                if (InputManager.MouseLeftClick())
                {
                    SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SoltarObjeto", true);

                    // Disabling the fade and calling Start directly re-runs the component's start
                    // code, so the hover effect does not stay half-applied.
                    fadeScript.enabled = false;
                    fadeScript.Start();

                    doing = false;

					// The status is written before the visual swap, so a later Reset shows the
					// same result: espejoTirado hidden, espejo shown, idolo set to Idolo.
					Settings.sceneryObjects[espejoTirado.objectName].SetStatus("RECOGIDO", true, true);
					espejoTirado.SetInteractiveAndVisibleOnScenery(false);
					espejo.SetInteractiveAndVisibleOnScenery(true);
                    idolo.SetSprite("Idolo");
                    ResetEspejoTirado();
                }
            }
            else
            {
                fadeScript.enabled = false;
                fadeScript.Start();

                if (InputManager.MouseLeftClick())
                {
                    SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SoltarObjeto", true);
                    doing = false;
					// TakeSub made the object non-interactive, so a missed drop must re-enable it.
					// A successful drop hides the object instead.
					espejoTirado.SetInteractiveOnScenery(true);
                    ResetEspejoTirado();
                }
            }
        }
    }

    public void Take()
    {
        StartCoroutine(TakeSub());
    }

    private IEnumerator TakeSub()
    {
        Globals.SetIdle();

        yield return new WaitForSeconds(.3f);
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
		Globals.caminanteAnimator.Play("Telekinesis/Back");

        Globals.punteroScript.SetVisible(false);

		espejoTirado.SetInteractiveOnScenery(false);

		// While lifted, the object draws on the Interfaz layer at order 1. ResetEspejoTirado
		// restores PersonajesYObjetos at order 0.
		espejoTirado.objetoEscenario.GetComponent<MeshRenderer>().sortingLayerName = "Interfaz";
		espejoTirado.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 1;
		espejoTirado.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Llanura_EspejoCoger");
		espejoTirado.objetoEscenario.GetComponent<ObjetoLevitacionScript>().enabled = true;
        // doing is set only after all setup, so Update starts the drag with the object already
        // lifted and highlighted.
        doing = true;
    }

    private void ResetEspejoTirado()
    {
        Globals.punteroScript.SetVisible(true);

		// Undoes every change TakeSub made to the sprite, sorting and levitation, then releases
		// navigation, interaction and the scenery object's doing and ready flags.
		espejoTirado.objetoEscenario.GetComponent<MeshRenderer>().sortingLayerName = "PersonajesYObjetos";
		espejoTirado.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 0;
		espejoTirado.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Llanura_EspejoRuinas");
		espejoTirado.objetoEscenario.GetComponent<ObjetoLevitacionScript>().enabled = false;
		espejoTirado.transform.position = basePosition;
        playing = false;

        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdle();
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
		espejoTirado.objetoEscenarioScript.doing = false;
		espejoTirado.objetoEscenarioScript.ready = true;
    }
}
