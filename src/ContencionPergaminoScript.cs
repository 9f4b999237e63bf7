/*
 * Plays a fatal interaction: the walker reaches for the object, then plays an electrocution death.
 * After that the code records achievement progress, saves, disables the walker's interfaces,
 * clears the object's busy flags and opens the death menu.
 */
using System.Collections;
using UnityEngine;

/* 
   Objetos: 
   - Contención
   - Pergamino contención
*/
public class ContencionPergaminoScript : MonoBehaviour
{
    public ObjetoScript contencion;

    public void Interact()
    {
        StartCoroutine(InteractSub());
    }

    private IEnumerator InteractSub()
    {
        Globals.SetIdleLeft();

        yield return new WaitForSeconds(0.3f);

        Globals.caminanteAnimator.Play("Interact");

        yield return new WaitForSeconds(1f);

        Globals.FlipWanderer(false);
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Grito");
        Globals.caminanteAnimator.Play("Death/Electrocute");
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/MuerteElectrocucion");

        // The 1.5 s wait lets the death animation play before progress is saved and the menu
        // covers the scene.
        yield return new WaitForSeconds(1.5f);
        AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteContencionPergamino");
        Settings.SaveGameStore();

        Globals.punteroScript.SetPuntero("Puntero");
        Globals.caminante.GetComponent<InterfacesCaminanteScript>().enabled = false;

        // Clearing doing and setting ready lets the object accept actions again.
        contencion.objetoEscenarioScript.doing = false;
        contencion.objetoEscenarioScript.ready = true;

        SoundManager.ModeMenu();

        Globals.menu.SetActive(true);
        Globals.menu.GetComponent<MenuScript>().Muerte("text:/T_INTRO3");
    }
}
