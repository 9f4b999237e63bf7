/*
 * Plays left and right footstep sounds on candeAnimator frames 0 and 7. With each step it also
 * restarts a ground effect clip on the pasos object. The sound and effect names come from the step
 * type found under the character's position.
 */
using UnityEngine;

public class CandePasosScript : MonoBehaviour, IPersonajePasos
{
	public tk2dSpriteAnimator candeAnimator;
	
    	public GameObject pasos;
    	private tk2dSpriteAnimator anim;

    	public float soundOffsetY;

	private string currentDir;
	private bool playingL;
	private bool playingR;
	
    	void Start()
    	{
		currentDir = "";
		// The effect animator sits on the pasos object, not on this one.
		anim = pasos.GetComponent<tk2dSpriteAnimator>();
    	}

	public void StartSteps(string direction)
	{
		if (!direction.Equals(currentDir))
		{
			currentDir = direction;
			playingL = false;
			playingR = false;
		}
	}

	public void StopSteps()
	{
		if (!currentDir.Equals(""))
		{
			currentDir = "";
		}
	}

	public void SetAnimator()
	{
		int x = (int)((transform.position.x - Globals.navegacionEscenarioActivo.caminos.bounds.min.x) * 100f);
		int y = (int)((transform.position.y - Globals.navegacionEscenarioActivo.caminos.bounds.min.y) * 100f);
		NavegacionScript.Steps steps = NavegacionScript.GetStepsByColor(x, y);

		if (!playingL && candeAnimator.CurrentFrame == 0)
		{	
			playingL = true;
			playingR = false;

			SoundManager.PlayOneShot3D("event:/FX/Pasos/Pasos" + steps.soundFX + "_L_3D", transform.position, soundOffsetY);
			// Starting from frame 0 replays the effect on every step, even when the same clip is
			// still playing.
			anim.PlayFromFrame("EfectosPasos_" + steps.stepsFX, 0);
		}
		else if (!playingR && candeAnimator.CurrentFrame == 7)
		{
        		playingL = false;
			playingR = true;

			SoundManager.PlayOneShot3D("event:/FX/Pasos/Pasos" + steps.soundFX + "_R_3D", transform.position, soundOffsetY);
			anim.PlayFromFrame("EfectosPasos_" + steps.stepsFX, 0);
		}
	}
}
