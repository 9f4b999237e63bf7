/*
 * Moves the crow on when the caminante enters one of two areas, but only if that area is the
 * nearer of the two to the crow. Movement is reset after a random delay each time the component is
 * enabled.
 */
using UnityEngine;
using UnityEngine.Scripting;

public class CuervoIncuriaScript : MonoBehaviour
{
	public PersonajeMovimientoScript movimiento;
	public PersonajeNavegacionScript navegacion;

	public BoxCollider2D area1;
	public BoxCollider2D area2;

	public float wait;

	private ObjetoScript cuervo;
	private bool reseting;

	void Awake()
	{
		cuervo = GetComponent<ObjetoScript>();
	}

	void OnEnable()
	{
		reseting = true;
		// Update ignores the caminante until ResetMovement runs, between 0 and wait seconds later.
		Invoke("ResetMovement", Random.Range(0, wait));
	}

	void OnDisable()
	{
		movimiento.enabled = false;
	}

	void Update()
	{
		if (!reseting) 
		{
			if (!navegacion.enabled && cuervo.IsVisibleOnScenery()) 
			{
				// The distance comparison requires this area's transform to be closer to the crow
				// than the other area's.
				if (area1.bounds.Contains(Globals.caminante.transform.position)
						&& Vector2.Distance(transform.position, area1.transform.position) < Vector2.Distance(transform.position, area2.transform.position)) 
				{
					movimiento.NextPoint();
				} 
				else if (area2.bounds.Contains(Globals.caminante.transform.position)
						&& Vector2.Distance(transform.position, area2.transform.position) < Vector2.Distance(transform.position, area1.transform.position)) 
				{
					movimiento.NextPoint();
				}
			}
		}
	}

	private void ResetMovement() 
	{
		movimiento.Reset();
		reseting = false;
	}
}
