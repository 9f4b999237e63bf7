using UnityEngine;

public class CaminantePasosScript : MonoBehaviour, IPersonajePasos, IEventoSonido
{
	///<summary>
	/// Objeto foot step que contiene el sprite animator del pie izquierdo
	///<summary>
	public GameObject pasoIzq;

	///<summary>
	/// Objeto foot step que contiene el sprite animator del pie derecho
	///<summary>
	public GameObject pasoDer;
	
	///<summary>
	/// Objeto foot step que contiene el sprite animator del pie izquierdo posterior
	///<summary>
	public GameObject pasoIzqAtras;

	///<summary>
	/// Objeto foot step que contiene el sprite animator del pie derecho posterior
	///<summary>
	public GameObject pasoDerAtras;

	///<summary>
	/// Sprite animator del pie izquierdo
	///<summary>
	private tk2dSpriteAnimator animIzq;

	///<summary>
	/// Sprite animator del pie derecho
	///<summary>
	private tk2dSpriteAnimator animDer;

	///<summary>
	/// Sprite animator del pie izquierdo posterior
	///<summary>
	private tk2dSpriteAnimator animIzqAtras;

	///<summary>
	/// Sprite animator del pie derecho posterior
	///<summary>
	private tk2dSpriteAnimator animDerAtras;

	///<summary>
	/// Direccion en la que se esta realizando el caminado
	///<summary>
	private string currentDir;

	///<summary>
	/// Indica si se ha empezado a reproducir la animacion del pie izquierdo anterior
	///<summary>
	private bool playingL;

	///<summary>
	/// Indica si se ha empezado a reproducir la animacion del pie derecho anterior
	///<summary>
	private bool playingR;

	///<summary>
	/// Indica si se ha empezado a reproducir la animacion del pie izquierdo posterior
	///<summary>
	private bool playingLB;

	///<summary>
	/// Indica si se ha empezado a reproducir la animacion del pie derecho posterior
	///<summary>
	private bool playingRB;


	/// [Funcion de inicializacion]
	void Start () 
	{
		//Inicializa variables
		currentDir = "";
    	// Each foot object must carry a tk2dSpriteAnimator; a missing one leaves the field null
    	// and SetAnimator throws on that foot.
    	animIzq = pasoIzq.GetComponent<tk2dSpriteAnimator>();
    	animDer = pasoDer.GetComponent<tk2dSpriteAnimator>();
    	animIzqAtras = pasoIzqAtras.GetComponent<tk2dSpriteAnimator>();
    	animDerAtras = pasoDerAtras.GetComponent<tk2dSpriteAnimator>();
	}


	/// [Interfaz IPersonajePasos]
	///\brief Inicia la reproducción de los pasos en una dirección
	///\param direction Dirección en la que el caminante se desplaza
	public void StartSteps(string direction)
	{
		// Steps are only reset when the direction changes, so calling this every frame with the
		// same direction leaves the animation and flags alone. Passing null throws here.
		if(!direction.Equals(currentDir))
		{
			// Stored before the placement branch, so a direction matching none of the four
			// prefixes is still remembered and the feet keep their previous positions.
			currentDir = direction;
			//Dependiendo de la direccion en la que se esta desplazando el personaje, posiciona los pies
			if(direction.StartsWith("down"))
			{
				//Basicamente cambiar la posicion de los huesos
				pasoIzq.transform.localPosition = new Vector3(0.03f,0.11f,0f);
				pasoDer.transform.localPosition = new Vector3(-0.03f,0.11f,0f);
				pasoIzqAtras.transform.localPosition = new Vector3(-0.03f,0.15f,0f);
				pasoDerAtras.transform.localPosition = new Vector3(0.03f,0.15f,0f);
			}
			else if(direction.StartsWith("up"))
			{
				//Basicamente cambiar la posicion de los huesos
                pasoIzq.transform.localPosition = new Vector3(-0.03f,0.15f,0f);
				pasoDer.transform.localPosition = new Vector3(0.03f,0.15f,0f);
				pasoIzqAtras.transform.localPosition = new Vector3(0.03f,0.11f,0f);
				pasoDerAtras.transform.localPosition = new Vector3(-0.03f,0.11f,0f);
			}
			else if(direction.StartsWith("left"))
			{
				//Basicamente cambiar la posicion de los huesos
                pasoIzq.transform.localPosition = new Vector3(-0.05f,0.12f,0f);
				pasoDer.transform.localPosition = new Vector3(-0.03f,0.12f,0f);
				pasoIzqAtras.transform.localPosition  = new Vector3(0.06f,0.12f,0f);
				pasoDerAtras.transform.localPosition = new Vector3(0.07f,0.12f,0f);
			}
			else if(direction.StartsWith("right"))
			{
				//Basicamente cambiar la posicion de los huesos
                pasoIzq.transform.localPosition = new Vector3(0.04f,0.12f,0f);
				pasoDer.transform.localPosition = new Vector3(0.02f,0.12f,0f);
				pasoIzqAtras.transform.localPosition  = new Vector3(-0.07f,0.12f,0f);
				pasoDerAtras.transform.localPosition = new Vector3(-0.08f,0.12f,0f);
			}
			
			//Reinicia los frames de acompania en el caminado
			Globals.caminanteAnimator.PlayFromFrame(0);
			// All four flags are cleared so that the first frames of the restarted walk cycle can
			// fire their footprint and sound again.
			playingL = false;
			playingR = false;
			playingLB = false;
			playingRB = false;
		}
	}

	/// \brief Detiene la reproducción de los pasos
	public void StopSteps()
	{
		// StopSteps only clears the direction, so the next StartSteps call always counts as a
		// change and repositions the feet.
		if(!currentDir.Equals(""))
		{
			//Resetea la direccion
			currentDir = "";
		}
	}


	/// \brief Actualiza el sprite del personaje
	public void SetAnimator()
	{
		//Posicion de los pies en el caminado
		int colorX = (int)((Globals.caminante.transform.position.x - Globals.navegacionEscenarioActivo.caminos.bounds.min.x)*100);
		// Each world unit maps to 100 pixels of the navigation map, measured from its lower-left
		// bound. A character at 1.234 units right of bounds.min.x reads column 123; the cast
		// truncates toward zero.
		int colorY = (int)((Globals.caminante.transform.position.y - Globals.navegacionEscenarioActivo.caminos.bounds.min.y)*100);
		//Obtiene el color del coliso en la posicion
		NavegacionScript.Steps steps = NavegacionScript.GetStepsByColor(colorX,colorY);
		//Actualiza la mascara del sprite dependiendo del color de pasos en el caminado
		Globals.caminanteSprite.GetComponent<tk2dClippedSprite>().ClipRect = steps.clipRect;
		
		//Aqui se malinterpretan los conceptos de Right y Left
		if(!playingL && Globals.caminanteAnimator.CurrentFrame == 0)
		{
			//Previene errores
			playingL = true;
			// Clearing the opposite front flag re-arms frame 3, so each front foot fires once per
			// cycle even while a frame stays on screen for several updates.
			playingR = false;

			//Envia el evento de sonido
			SoundManager.PlayOneShot("event:/FX/Pasos/Pasos"+steps.soundFX+"_L", false);
			
			//Envia a mover el sprite en pasos
			animIzq.PlayFromFrame("EfectosPasos_"+steps.stepsFX,0);
		}
		else if(!playingLB && Globals.caminanteAnimator.CurrentFrame == 1)
		{
			//Previene errores
			playingLB = true;
			// Clearing playingRB re-arms frame 4 for the back right foot in the same cycle.
			playingRB = false;
			
			//Envia a mover el sprite en pasos
			animIzqAtras.PlayFromFrame("EfectosPasos_"+steps.stepsFX,0);
		}
		else if(!playingR && Globals.caminanteAnimator.CurrentFrame == 3)
		{
			//Previene errores
			playingL = false;
			// Clearing playingL re-arms frame 0 for the next cycle. Frame 2 and frames above 4
			// trigger nothing.
			playingR = true;
			
			//Envia el evento de sonido
			SoundManager.PlayOneShot("event:/FX/Pasos/Pasos"+steps.soundFX+"_R", false);
			
			//Envia a mover el sprite en pasos
			animDer.PlayFromFrame("EfectosPasos_"+steps.stepsFX,0);
		}
		else if(!playingRB && Globals.caminanteAnimator.CurrentFrame == 4)
		{
			//Previene errores
			playingLB = false;
			// Clearing playingLB re-arms frame 1 for the next cycle.
			playingRB = true;
			
			//Envia a mover el sprite en pasos
			animDerAtras.PlayFromFrame("EfectosPasos_"+steps.stepsFX,0);
		}
	}

	///<summary>
	/// Retorna los eventos de sonido que utiliza éste script
	///<summary>
	public string[] GetEventosSonido()
	{
		// Every name built in SetAnimator must be listed here, because it is "Pasos" plus
		// steps.soundFX plus "_L" or "_R"; adding a ground type means adding its entries.
		return new string[] {
			"event:/FX/Pasos/PasosAgua_L",
                         "event:/FX/Pasos/PasosAgua_L_3D",
                         "event:/FX/Pasos/PasosAgua_R",
                         "event:/FX/Pasos/PasosAgua_R_3D",
                         "event:/FX/Pasos/PasosAlfombraMadera_L",
                         "event:/FX/Pasos/PasosAlfombraMadera_L_3D",
                         "event:/FX/Pasos/PasosAlfombraMadera_R",
                         "event:/FX/Pasos/PasosAlfombraMadera_R_3D",
                         "event:/FX/Pasos/PasosAlfombra_L",
                         "event:/FX/Pasos/PasosAlfombra_L_3D",
                         "event:/FX/Pasos/PasosAlfombra_R",
                         "event:/FX/Pasos/PasosAlfombra_R_3D",
                         "event:/FX/Pasos/PasosArena_L",
                         "event:/FX/Pasos/PasosArena_L_3D",
                         "event:/FX/Pasos/PasosArena_R",
                         "event:/FX/Pasos/PasosArena_R_3D",
                         "event:/FX/Pasos/PasosLiso_L",
                         "event:/FX/Pasos/PasosLiso_L_3D",
                         "event:/FX/Pasos/PasosLiso_R",
                         "event:/FX/Pasos/PasosLiso_R_3D",
                         "event:/FX/Pasos/PasosMadera_L",
                         "event:/FX/Pasos/PasosMadera_L_3D",
                         "event:/FX/Pasos/PasosMadera_R",
                         "event:/FX/Pasos/PasosMadera_R_3D",
                         "event:/FX/Pasos/PasosPiedra_L",
                         "event:/FX/Pasos/PasosPiedra_L_3D",
                         "event:/FX/Pasos/PasosPiedra_R",
                         "event:/FX/Pasos/PasosPiedra_R_3D"
		};
	}
}
