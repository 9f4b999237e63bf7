/*
 * Walks the character through points in order. Each NextPoint call sets the navigation goal to the
 * next point, and once all points are used the script disables itself. Reset rewinds to the first
 * point and halts navigation.
 */
using UnityEngine;

public class CiempiesMortalScript : MonoBehaviour
{
	[Header ("Script config")]
	public tk2dBaseSprite sprite;
	public tk2dSpriteAnimator animator;
	public UnityEngine.Transform[] points;
	public bool surgir;
	public bool desaparecer;
	public bool invertir;

	[HideInInspector]
	public int point;

	private PersonajeNavegacionScript nav;

	private void Awake()
	{
		nav = GetComponent<PersonajeNavegacionScript>();
	}
	
	public void NextPoint() 
	{
		if (point < points.Length)
		{
			nav.goal = points[point].position;
			nav.enabled = true;
			point++;
		}
		else
		{
			this.enabled = false;
		}
	}

	public void Stop()
	{
		if (nav != null && nav.path != null)
		{
			nav.enabled = false;
			// SetIdle runs only when a path was still pending.
			if (nav.path.Count > 0)
			{
				nav.path.Clear();
				nav.SetIdle();
			}
		}
	}

	public void Reset() 
	{
		this.point = 0;		
		this.Stop();
	}
}
