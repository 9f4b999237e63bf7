/*
 * Manages a pickup guarded by cockroaches, with a stored status of empty (roaches wander, a
 * firecracker can be used), "LIBRE" (roaches fled, the pickup can be taken) or "RECOGIDO"
 * (collected and hidden). The firecracker coroutine sends every roach along its flee route and
 * sets LIBRE. Update then waits until the fleeing roaches finish, counts tiempoLibre seconds and
 * resets the status to empty. The roaches walk their return routes and then wander again. After
 * the firecracker, the Umbra character reacts according to the "UmbraGuarida" status. movimientos
 * and the three position arrays are indexed by roach, so each must be at least as long as
 * cucarachas.
 */
using System.Collections;
using UnityEngine;

public class TrozoGrabadoScript : MonoBehaviour, IObjetoDinamico
{
	/// <summary>
	/// Wraps one roach's route in a serializable class so an array of routes can be edited in the
	/// inspector.
	/// </summary>
	[System.Serializable]
    public class Posiciones
    {
        public Transform[] posiciones;
    }

    public Transform[] cucarachas;
    public PersonajeMovimientoScript[] movimientos;
    public Posiciones[] posicionesInicio;
    public Posiciones[] posicionesHuida;
    public Posiciones[] posicionesRegreso;
    public GameObject petardo;
    public float tiempoLibre;
    public GameObject umbraExtra;
    public UmbraGuaridaScript umbraScript;

    [HideInInspector]
    public ObjetoScript objScript;

    /// <summary>
    /// True while a roach walks its return route; cleared when it arrives and switches to random
    /// wandering.
    /// </summary>
    private bool[] volviendo;
    /// <summary>
    /// Seconds spent in LIBRE after every fleeing roach has finished; compared against tiempoLibre.
    /// </summary>
    private float t;

    public void RegisterStatus()
    {
        if(objScript == null)
        {
            objScript = GetComponent<ObjetoScript>();
        }

        if (!Settings.sceneryObjects.ContainsKey(objScript.objectName))
        {
            Settings.sceneryObjects.Add(objScript.objectName, new ObjetoEstado("", objScript.ignoreMementoMori));
        }

		if (!Settings.sceneryObjects.ContainsKey("UmbraGuarida"))
		{
			// Registered as "INICIO" when absent so the Umbra switch in UsarPetardoSub can always
			// read it; that value reaches its default case.
			Settings.sceneryObjects.Add("UmbraGuarida", new ObjetoEstado("INICIO", false));
		}
    }

    public void Reset()
    {
        RegisterStatus();
        objScript.RegisterStatus();

        // Recreating the flags and zeroing the timer discards any return in progress.
        volviendo = new bool[cucarachas.Length];
        t = 0f;
        switch (Settings.sceneryObjects[objScript.objectName].Status)
        {
            // Empty status: each roach starts at its first start point and wanders randomly among
            // its start points.
            case "":
                objScript.SetInteractiveAndVisibleOnScenery(true);
                objScript.objetoEscenarioScript.RemoveAction("coger");
                objScript.objetoEscenarioScript.SetUsableWithObject("PetardoFlamigero");
                for (int i = 0; i < cucarachas.Length; i++)
                {
                    cucarachas[i].position = posicionesInicio[i].posiciones[0].position;
                    movimientos[i].points = posicionesInicio[i].posiciones;
                    movimientos[i].randomPoints = true;
                    movimientos[i].Reset();
                    movimientos[i].enabled = true;
                }
                break;
            case "LIBRE":
                objScript.SetInteractiveAndVisibleOnScenery(true);
                objScript.objetoEscenarioScript.AddAction("coger");
                objScript.objetoEscenarioScript.SetUsableWithObject(null);
                for (int i = 0; i < cucarachas.Length; i++)
                {
                    // LIBRE: roaches sit at their last flee point with movement disabled, and
                    // point is set to the route length so Update treats them as finished and the
                    // timer runs.
                    cucarachas[i].position = posicionesHuida[i].posiciones[posicionesHuida[i].posiciones.Length - 1].position;
                    movimientos[i].points = posicionesHuida[i].posiciones;
                    movimientos[i].randomPoints = false;
                    movimientos[i].Reset();
                    movimientos[i].enabled = false;
                    movimientos[i].point = posicionesHuida[i].posiciones.Length;
                }
                break;
            case "RECOGIDO":
                // RECOGIDO: roaches stay parked at their flee end; since the status is not LIBRE,
                // Update never starts the timer.
                objScript.SetInteractiveAndVisibleOnScenery(false);
                objScript.objetoEscenarioScript.RemoveAction("coger");
                objScript.objetoEscenarioScript.SetUsableWithObject(null);
                for(int i = 0; i < cucarachas.Length; i++)
                {
                    cucarachas[i].position = posicionesHuida[i].posiciones[posicionesHuida[i].posiciones.Length - 1].position;
                    movimientos[i].points = posicionesHuida[i].posiciones;
                    movimientos[i].randomPoints = false;
                    movimientos[i].Reset();
                    movimientos[i].enabled = false;
                }
                break;
            // Any other status leaves the object and roaches unchanged.
            default:
                break;
        }
    }

    private void Update()
    {
        // The freedom timer only advances while interaction and navigation are free, so cutscenes
        // and dialogues pause it.
        if (!InterfacesCaminanteScript.interactionLock && NavegacionScript.navigation)
        {
            //Si está libre
            if("LIBRE".Equals(Settings.sceneryObjects[objScript.objectName].Status))
            {
                //Comprobar si han acabado de huir las cucarachas
                bool fin = true;
                // A roach has finished fleeing once its point index reaches its route length;
                // returning roaches are ignored. Example: with routes of 4 points, every
                // non-returning roach needs point equal to 4.
                for (int i = 0; i < cucarachas.Length; i++)
                {
                    if(!volviendo[i])
                    {
                        if(movimientos[i].point < movimientos[i].points.Length)
                        {
                            fin = false;
                        }
                    }
                }

                //Si han acabado, comenzar a contar el tiempo libre
                if(fin)
                {
                    // Example: with tiempoLibre 5, the status goes back to empty after 5
                    // accumulated seconds. The status then no longer matches LIBRE, so this reset
                    // runs once, and the roaches start their return routes.
                    if(t < tiempoLibre)
                    {
                        t += Time.deltaTime;
                    }
                    else
                    {
                        //Si ha llegado, reiniciar
                        Settings.sceneryObjects[objScript.objectName].SetStatus("", true, false);
                        objScript.objetoEscenarioScript.RemoveAction("coger");
                        objScript.objetoEscenarioScript.SetUsableWithObject("PetardoFlamigero");
                        for (int i = 0; i < cucarachas.Length; i++)
                        {
                            volviendo[i] = true;
                            movimientos[i].Stop();
                            movimientos[i].points = posicionesRegreso[i].posiciones;
                            movimientos[i].randomPoints = false;
                            movimientos[i].Reset();
                            movimientos[i].enabled = true;
                        }
                    }
                }
            }
        }

        // Runs even while locked: each returning roach that reaches the end of its route goes back
        // to random wandering among its start points.
        for (int i = 0; i < cucarachas.Length; i++)
        {
            if (volviendo[i] && movimientos[i].point == movimientos[i].points.Length)
            {
                volviendo[i] = false;
                movimientos[i].Stop();
                movimientos[i].points = posicionesInicio[i].posiciones;
                movimientos[i].randomPoints = true;
                movimientos[i].Reset();
                movimientos[i].enabled = true;
            }
        }
    }

    public void UsarPetardo()
    {
        StartCoroutine(UsarPetardoSub());
    }

    /// <summary>
    /// The walker gives the firecracker, its animation and sound play, and the roaches flee. The
    /// status becomes LIBRE 1.9 s later, and the Umbra reacts before control is returned.
    /// </summary>
    private IEnumerator UsarPetardoSub()
    {
		Globals.SetIdleAuto(transform);
		yield return new WaitForSeconds(.3f);
        Globals.caminanteAnimator.Play("Giving");
        yield return new WaitForSeconds(.5f);

        SoundManager.PlayOneShot("event:/FX/Objetos/PetardoUsar", true);

        petardo.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
        petardo.SetActive(true);
        objScript.objetoEscenarioScript.ready = true;

        for (int i = 0; i < cucarachas.Length; i++)
        {
            // Roaches start fleeing at once, but the status only changes after 0.7 + 1.2 s, so
            // Update's finish check does not begin before then.
            movimientos[i].Stop();
            movimientos[i].points = posicionesHuida[i].posiciones;
            movimientos[i].randomPoints = false;
            movimientos[i].Reset();
            movimientos[i].enabled = true;
        }
        yield return new WaitForSeconds(.7f);
        Globals.SetIdleAuto(transform);
        yield return new WaitForSeconds(1.2f);

        petardo.SetActive(false);
        // Clears leftover return flags and the timer so an earlier cycle does not carry over.
        volviendo = new bool[cucarachas.Length];
        t = 0f;
        Settings.inventoryObjects.Remove("PetardoFlamigero");
        Settings.sceneryObjects[objScript.objectName].SetStatus("LIBRE", true, true);
        objScript.objetoEscenarioScript.AddAction("coger");
        objScript.objetoEscenarioScript.SetUsableWithObject(null);

        //Umbra
        tk2dSpriteAnimator anim = umbraExtra.GetComponent<tk2dSpriteAnimator>();
        // INVISIBLE_1 to 3 show the separate umbraExtra object, which speaks and vanishes;
        // VISIBLE_1 to 3 and FELIZ make umbraScript speak and return to its waiting animation;
        // AUSENTE skips the reaction; any other value plays the scared dialogue. Every spoken case
        // sets text "text:/DUMBGUA14".
        switch(Settings.sceneryObjects["UmbraGuarida"].Status)
        {
            case "INVISIBLE_1":
            case "INVISIBLE_2":
            case "INVISIBLE_3":
                SoundManager.PlayOneShot("event:/FX/Personajes/Umbra/UmbraVisible", true);
                anim.Play("UmbraVisible");
				umbraExtra.SetActive(true);
                yield return new WaitForSeconds(1.2f);
				Globals.SetIdleAuto(umbraExtra.transform);
				yield return new WaitForSeconds(.5f);
                Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA14";
				anim.Play("UmbraHablarFrente");
                umbraScript.dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraHablar";
                umbraScript.dialogo.Execute();
                // Holds the sequence until the dialogue interface closes.
                yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
                Globals.SetIdle();
                SoundManager.PlayOneShot("event:/FX/Personajes/Umbra/UmbraInvisible", true);
                anim.Play("UmbraInvisible");
                yield return new WaitForSeconds(1.2f);
				umbraExtra.SetActive(false);
				break;
            case "VISIBLE_1":
            case "VISIBLE_2":
            case "VISIBLE_3":
            case "FELIZ":
				Globals.SetIdleAuto(umbraScript.transform);
				Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA14";
				umbraScript.anim.Play("UmbraHablarFrente");
				umbraScript.dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraHablar";
				umbraScript.dialogo.Execute();
				yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
				umbraScript.anim.Play("UmbraEsperaFrente");
                Globals.SetIdle();
                break;
            case "AUSENTE":
                break;
            default:
				Globals.SetIdleAuto(umbraScript.transform);
				Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA14";
				umbraScript.dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraAsustar";
				umbraScript.dialogo.Execute();
				yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
				Globals.SetIdle();
				break;
        }

        // Control is returned only after the Umbra reaction has finished.
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        objScript.objetoEscenarioScript.doing = false;
    }

    public void Coger()
    {
        // Marks the pickup RECOGIDO only when the inventory is below Globals.inventoryMax; a full
        // inventory leaves the status unchanged.
        if(Settings.inventoryObjects.Count < Globals.inventoryMax)
        {
            Settings.sceneryObjects[GetComponent<ObjetoScript>().objectName].SetStatus("RECOGIDO", true, true);
        }
    }
}
