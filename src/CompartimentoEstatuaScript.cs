/*
 * Runs a statue compartment that opens and closes by sliding a clipped sprite, and the exchange in
 * which the player leaves a lens in it and receives an item. Reset reads the statue and
 * compartment states stored in Settings.sceneryObjects and applies one of three layouts at once.
 * After that, Update moves the sprite's clip rectangle toward open or closed on each frame,
 * following the closed flag. DejarLente plays a timed sequence that places the lens, closes the
 * compartment, gives the item to the walker and records the new states. CogerLente marks the
 * compartment empty, and EstatuaScript reopens it by clearing closed.
 */
using System.Collections;
using UnityEngine;

public class CompartimentoEstatuaScript : MonoBehaviour, IObjetoDinamico {

    public ObjetoEscenarioScript estatua;
    public GameObject item;
    public GameObject itemSombra;
    public ObjetoScript compartimento;
	public ObjetoScript lente;
    public GameObject objetoInventario;

    /// <summary>
    /// Speed of the slide in clip units per second. ClipRect.y runs from 0 to 1, so a speed of 1
    /// gives a full slide in one second and 0.5 gives two seconds.
    /// </summary>
    public float speed = 1f;

    public bool reflect;
    public string estatuaNombre;
    public string compartimentoNombre;
    public string estadoEstatua;
    public string estadoCompartimento;
    public string lenteNombre;
    public string itemNombre;

    [HideInInspector]
    public bool closed;
    public string referenciaTexto;

    private tk2dClippedSprite sprite;

    /// <summary>
    /// Adds default entries only for keys that are missing, so states already stored are kept. Each
    /// default is the ObjetoScript status, or an empty string when that status is null, with the
    /// flag false.
    /// </summary>
    public void RegisterStatus() {

        if (!Settings.sceneryObjects.ContainsKey(estatuaNombre))
            Settings.sceneryObjects.Add(estatuaNombre, new ObjetoEstado(
				estatua.GetComponentInParent<ObjetoScript>().status?? "", false));

        if (!Settings.sceneryObjects.ContainsKey(compartimentoNombre))
            Settings.sceneryObjects.Add(compartimentoNombre, new ObjetoEstado(
				compartimento.status?? "", false));
    }

    /// <summary>
    /// Must run before the first Update, because this is the only place that fetches sprite and
    /// Update uses it.
    /// </summary>
    public void Reset() {

        RegisterStatus();
		compartimento.RegisterStatus();

        if (sprite == null)
            sprite = compartimento.objetoEscenario.GetComponent<tk2dClippedSprite>();

        // There are three layouts. If both the statue and the compartment are in their target
        // states, the lens is shown placed and the compartment is inert. If only the statue
        // matches (for example after CogerLente stored VACIO), the compartment is open and accepts
        // the lens again. Otherwise it is closed, the lens is visible but cannot be used, and the
        // statue accepts the item.
        if (estadoEstatua.Equals(Settings.sceneryObjects[estatuaNombre].Status)) {

            if (estadoCompartimento.Equals(Settings.sceneryObjects[compartimentoNombre].Status)) {
				
                lente.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
                lente.SetInteractiveAndVisibleOnScenery(true);

                Rect r = sprite.ClipRect;
                // Writing 1 directly opens the compartment with no slide, because Update finds y
                // already at its target and changes nothing.
                r.y = 1;
                sprite.ClipRect = r;

                closed = false;

				compartimento.SetInteractiveOnScenery(false);
				compartimento.objetoEscenarioScript.SetUsableWithObject(null);
				item.GetComponent<FadeInScript>().SetInmediate();
				if (itemSombra != null)
                    itemSombra.GetComponent<DiaNocheColorScript>().enabled = true;
				
				estatua.SetUsableWithObject(null);

            } else {

                lente.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
                lente.SetInteractiveAndVisibleOnScenery(false);

                Rect r = sprite.ClipRect;
                r.y = 1;
                sprite.ClipRect = r;

                closed = false;

				compartimento.SetInteractiveOnScenery(true);
				compartimento.objetoEscenarioScript.SetUsableWithObject(lenteNombre);
				item.GetComponent<FadeInScript>().SetInmediate();
				if (itemSombra != null)
                    itemSombra.GetComponent<DiaNocheColorScript>().enabled = true;

                estatua.SetUsableWithObject(null);

            }

        } else {

            lente.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
            lente.SetVisibleOnScenery(true);
            lente.SetInteractiveOnScenery(false);

            Rect r = sprite.ClipRect;
            // 0 is fully closed, again set at once without animation.
            r.y = 0;
            sprite.ClipRect = r;

            closed = true;

			compartimento.SetInteractiveOnScenery(true);
			compartimento.objetoEscenarioScript.SetUsableWithObject(null);

			item.GetComponent<FadeOutScript>().SetInmediate();
			if (itemSombra != null) {
                itemSombra.GetComponent<DiaNocheColorScript>().enabled = false;
				itemSombra.GetComponent<FadeOutScript>().SetInmediate();
			}

            // In this layout the statue is the one that accepts itemNombre.
            estatua.SetUsableWithObject(itemNombre);

        }
    }

    public void DejarLente() {
        StartCoroutine(DejarLenteSub());
    }

    /// <summary>
    /// The fixed waits add up to 6.5 seconds, plus however long the inventory pickup takes. Input
    /// stays locked until the final lines release it.
    /// </summary>
    IEnumerator DejarLenteSub() {

        // Turns the walker toward the compartment before the giving animation.
        if (Globals.caminante.transform.position.x < transform.position.x)
            Globals.SetIdleRight();
        else
            Globals.SetIdleLeft();

        yield return new WaitForSeconds(0.5f);

        if (reflect)
            Globals.FlipWanderer(true);

        Globals.caminanteAnimator.Play("Giving");

        yield return new WaitForSeconds(0.5f);

		
        lente.SetVisibleOnScenery(true);
        lente.SetInteractiveOnScenery(false);
        lente.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
		SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SoltarObjeto", true);

        yield return new WaitForSeconds(1f);

        Globals.caminanteAnimator.Play("Look/RightR");
        // Starts the closing slide in Update, which takes 1/speed seconds (one second at the
        // default speed).
        closed = true;

        SoundManager.PlayOneShot("event:/FX/Objetos/CompartimentoPiedra", true);

        yield return new WaitForSeconds(1f);
		
        Globals.FlipWanderer(false);
        Globals.caminanteAnimator.Play("HandsUp");

        yield return new WaitForSeconds(1.5f);

        SoundManager.PlayOneShot("event:/FX/Objetos/ObjetoPiedra", true);
        item.GetComponent<FadeOutScript>().enabled = true;
        if (itemSombra != null) {
            itemSombra.GetComponent<DiaNocheColorScript>().enabled = false;
            itemSombra.GetComponent<FadeOutScript>().enabled = true;
        }

        yield return new WaitForSeconds(1f);

        // The lens leaves the inventory before the item is added, so a full inventory has room for
        // the swap.
        Settings.inventoryObjects.Remove(lenteNombre);
		
        objetoInventario.transform.SetParent(Globals.caminante.transform);

        var caminanteScript = Globals.caminanteScript;
        // Temporarily swaps the walker's inventory object for this one, so that
        // GetInventoryObjectUp animates this object. The previous one is kept in aux and restored
        // afterwards.
        var aux = caminanteScript.objetoInventario;

        caminanteScript.objetoInventario = objetoInventario;
        caminanteScript.GetInventoryObjectUp(null, itemNombre, new Vector2(-0.01f, 0f));

        // Waits until the pickup display deactivates the object. Only then is it safe to restore
        // aux and move the object back under this transform.
        yield return new WaitWhile(() => objetoInventario.activeSelf);

        caminanteScript.objetoInventario = aux;

        objetoInventario.transform.SetParent(this.transform);

        Settings.inventoryObjects.Add(itemNombre);

		Settings.sceneryObjects[compartimentoNombre]
            .SetStatus(estadoCompartimento, true, true);

		// Once the statue is stored as VACIO, a later Reset takes the closed layout unless
		// estadoEstatua is itself VACIO.
		Settings.sceneryObjects[estatuaNombre]
            .SetStatus("VACIO", true, true);

		compartimento.objetoEscenarioScript.SetUsableWithObject(null);
        estatua.SetUsableWithObject(itemNombre);

        Globals.caminanteAnimator.Play("HandsDown");

        yield return new WaitForSeconds(1f);

        // The lock, navigation and the doing and ready flags are released last, so the player
        // cannot act during the sequence.
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        compartimento.objetoEscenarioScript.doing = false;
        compartimento.objetoEscenarioScript.ready = true;
    }

    public void CogerLente() {

        // Acts only when the inventory has room; otherwise nothing changes here. Storing the
        // compartment as VACIO makes a later Reset choose the open layout that accepts the lens.
        if (Settings.inventoryObjects.Count < Globals.inventoryMax) {
			Settings.sceneryObjects[compartimentoNombre]
                .SetStatus("VACIO", true, true);
			compartimento.objetoEscenarioScript.SetUsableWithObject(lenteNombre);
			compartimento.SetInteractiveOnScenery(true);

            AchievementsManager.AddProgress("LOGRO_4LENTES", lenteNombre);
        }
    }
	
    /// <summary>
    /// Moves y by deltaTime·speed and clamps it. For example, at speed 1, with y at 0.99 and
    /// deltaTime 0.02, y becomes 1.01 and is clamped to 1. Once y is at its target, ClipRect is no
    /// longer written.
    /// </summary>
    private void Update() {

        Rect r = sprite.ClipRect;

        if (closed) {

            if (r.y > 0) {

                r.y -= Time.deltaTime * speed;

                if (r.y < 0) r.y = 0;

                sprite.ClipRect = r;

            }

        } else {

            if (r.y < 1) {

                r.y += Time.deltaTime * speed;

                if (r.y > 1) r.y = 1;

                sprite.ClipRect = r;

            }

        }
    }
}
