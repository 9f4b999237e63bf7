/*
 * Kills the walker at an energy barrier and then opens the death menu. There are two ways in:
 * Update takes the automatic path when navigation is active, the walker is not in the astral plane
 * and its position lies inside deathCollider, while Death takes the manual path, where the walker
 * first turns to face the barrier and plays an interaction animation. Both paths end in the same
 * part of DeathSub, which plays the electrocution animation and sounds, records achievement
 * progress, saves, and shows the menu's Muerte screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BarreraEnergiaScript : MonoBehaviour
{
    public ObjetoEscenarioScript barrera;
    public string direccion;
    public Collider2D deathCollider;

    void Update()
    {
        // The planoAstral check lets the walker cross the collider in the astral plane without
        // dying.
        if (NavegacionScript.navigation && !CaminanteObjetosScript.planoAstral && deathCollider.OverlapPoint(Globals.caminante.transform.position))
            StartCoroutine(DeathSub(true));
    }

    public void Death()
    {
        StartCoroutine(DeathSub(false));
    }

    /// <summary>
    /// auto is true when Update starts this because the walker walked into the collider, and false
    /// when Death is called; it chooses between locking input here and turning the walker toward
    /// the barrier first.
    /// </summary>
    private IEnumerator DeathSub(bool auto)
    {
        Globals.zoomScript.Zoom(1, 0.4f);

        if (auto)
        {
            Globals.abortAction = true;
            // abortAction is raised one frame before navigation, the goto target and interaction
            // are cleared; it is lowered again at the end, but only on this automatic path.
            yield return new WaitForEndOfFrame();
            NavegacionScript.navigation = false;
            NavegacionScript.maxDistance = 0;
            NavegacionScript.gotoObject = false;
            InterfacesCaminanteScript.interactionLock = true;
            Globals.interfazIdentificacion.SetActive(false);
            Globals.punteroScript.SetPuntero("Puntero-espera");
        }
        else
        {
            // The manual path waits for the zoom started above to finish before it turns the
            // walker.
            yield return new WaitWhile(Globals.zoomScript.IsActive);

            if (direccion.Equals("vertical"))
            {
                // The walker's position relative to the barrier's navigation point sets which way
                // it faces: below the point it faces up, otherwise down.
                if (Globals.caminante.transform.position.y < barrera.navigationPoint.transform.position.y)
                {
                    Globals.SetIdleUp();
                    yield return new WaitForSeconds(0.3f);
                    Globals.caminanteAnimator.Play("InteractUp");
                }
                else
                {
                    Globals.SetIdle();
                    yield return new WaitForSeconds(0.3f);
                    Globals.caminanteAnimator.Play("InteractDown");
                }
            }
            else if (direccion.Equals("horizontal"))
            {
                // Left of the point the walker faces right, otherwise left; forced navigation then
                // pushes it toward the barrier for 0.25 seconds before the interaction animation
                // plays.
                if (Globals.caminante.transform.position.x < barrera.navigationPoint.transform.position.x)
                {
                    Globals.SetIdleRight();
                    yield return new WaitForSeconds(0.3f);
                    NavegacionScript.forcedNavigation = true;
                    NavegacionScript.forceRight = true;
                    yield return new WaitForSeconds(0.25f);
                    NavegacionScript.forceRight = false;
                    NavegacionScript.forcedNavigation = false;
                    Globals.caminanteAnimator.Play("Interact");
                }
                else
                {
                    Globals.SetIdleLeft();
                    yield return new WaitForSeconds(0.3f);
                    NavegacionScript.forcedNavigation = true;
                    NavegacionScript.forceLeft = true;
                    yield return new WaitForSeconds(0.25f);
                    NavegacionScript.forceLeft = false;
                    NavegacionScript.forcedNavigation = false;
                    // The sprite is flipped for the leftward interaction and flipped back after
                    // the half-second wait below.
                    Globals.FlipWanderer(true);
                    Globals.caminanteAnimator.Play("Interact");
                }
            }

            yield return new WaitForSeconds(0.5f);
            Globals.FlipWanderer(false);
        }

        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Grito", true);
        Globals.caminanteAnimator.Play("Death/Electrocute");
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/MuerteElectrocucion", true);

        yield return new WaitForSeconds(1.5f);

        // Ocultar la barra superior
        if (auto && BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(0.6f);
        }

        // Progress is recorded and the store is saved before the menu opens.
        AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteBarreraEnergia");
        Settings.SaveGameStore();

        Globals.punteroScript.SetPuntero("Puntero");
        Globals.caminante.GetComponent<InterfacesCaminanteScript>().enabled = false;
        barrera.doing = false;
        barrera.ready = true;
        
        SoundManager.ModeMenu(true);
        Globals.menu.SetActive(true);
        // The death menu opens with its text id, after the walker's interface script has been
        // disabled and the barrier marked ready again.
        Globals.menu.GetComponent<MenuScript>().Muerte("text:/T_INTRO3");

        if (auto)
            Globals.abortAction = false;
    }

}
