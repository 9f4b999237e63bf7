/*
 * Plays left and right footstep sounds on animator frames 0 and 2. The sound event is chosen from
 * the step type found under the character's position.
 */
using UnityEngine;

public class BuhoneroPasosScript : MonoBehaviour, IPersonajePasos
{
    public tk2dSpriteAnimator animator;
    
    public float soundOffsetY;

    private string currentDir;
    private bool playingL;
    private bool playingR;
    
    void Start()
    {
        currentDir = "";
    }

    public void StartSteps(string direction)
    {
        // Flags are cleared only when the direction changes, so repeated calls with the same
        // direction don't replay a step.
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
        // Converts the position to an offset from the path bounds' lower corner, in hundredths.
        // For example, 1.234 units right of min.x gives x = 123, which GetStepsByColor uses to
        // pick the step type.
        int x = (int)((transform.position.x - Globals.navegacionEscenarioActivo.caminos.bounds.min.x) * 100f);
        int y = (int)((transform.position.y - Globals.navegacionEscenarioActivo.caminos.bounds.min.y) * 100f);
        NavegacionScript.Steps steps = NavegacionScript.GetStepsByColor(x, y);

        // The flags make each foot's sound fire once when its frame is reached, even if the
        // animator stays on that frame across several calls.
        if (!playingL && animator.CurrentFrame == 0)
        { 
        		playingL = true;
			playingR = false;
			
			SoundManager.PlayOneShot3D("event:/FX/Pasos/Pasos" + steps.soundFX + "_L_3D", 
					transform.position, soundOffsetY);
        }
        else if (!playingR && animator.CurrentFrame == 2)
        {
        		playingL = false;
			playingR = true;
			
			SoundManager.PlayOneShot3D("event:/FX/Pasos/Pasos" + steps.soundFX + "_R_3D", 
					transform.position, soundOffsetY);
        }
   }


}
