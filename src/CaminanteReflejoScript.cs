using UnityEngine;

public class CaminanteReflejoScript : MonoBehaviour
{
	///<summary>
	/// El sprite base del caminante
	///<summary>
	public tk2dBaseSprite sprite;

	///<summary>
	/// El sprite del reflejo del caminando
	///<summary>
	private tk2dBaseSprite reflection;
	
	///<summary>
	/// La malla asociada al sprite
	///<summary>
	private MeshRenderer mesh;


	/// [Funcion de inicializacion]
	void Awake ()
	{
		//Obtiene los componentes asociados
		reflection = GetComponent<tk2dBaseSprite>();
		// The reflection is hidden or shown through this renderer alone; the sprite is copied
		// every frame whether it is visible or not.
		mesh = GetComponent<MeshRenderer>();
	}

	/// Actualiza el sprite del caminante 
	void Update ()
	{
		//Previene errores
		if(Globals.navegacionEscenarioActivo == null)
			return;

		//Clona el sprite del caminante hacia el reflejo
		reflection.Collection = sprite.Collection;
		// The collection is assigned before the id so that spriteId is looked up in the walker's
		// collection.
		reflection.spriteId = sprite.spriteId;

		//Obtiene la textura que tiene la información de navegacion
		Texture2D texture = Globals.navegacionEscenarioActivo.caminos.sprite.texture;

		//Obtiene la posición de los pies en la navegacion
		int colorX_1 = (int)((Globals.caminante.transform.position.x - Globals.navegacionEscenarioActivo.caminos.bounds.min.x+.25f)*100);
		// The area scanned runs from 0.25 units left to 0.25 units right of the walker and from
		// 0.5 units below up to its position. At 100 pixels per unit that is about 51 by 51
		// pixels.
		int colorY_1 = (int)((Globals.caminante.transform.position.y - Globals.navegacionEscenarioActivo.caminos.bounds.min.y)*100);
		int colorX_2 = (int)((Globals.caminante.transform.position.x - Globals.navegacionEscenarioActivo.caminos.bounds.min.x-.25f)*100);
		int colorY_2 = (int)((Globals.caminante.transform.position.y - Globals.navegacionEscenarioActivo.caminos.bounds.min.y-.5f)*100);
		
		//Verifica a ver si se encuentra en agua
		for(int i=colorX_2; i<=colorX_1; i++)
		{
			for(int j=colorY_2; j<=colorY_1; j++)
			{
				//Mientras no se termine de revisar todo el area y no encuentre agua, continua revisando
				if(texture.GetPixel(i,j) == NavegacionScript.colors["blue"])
				{
					//Activa el reflejo en agua
					mesh.enabled = true;
					// The first water pixel found shows the reflection and ends the scan, so one
					// water pixel anywhere in the area is enough.
					return;
				}
			}
		}
	
		//Desactiva el reflejo en agua si no se encontro agua
		mesh.enabled = false;

	}
}
