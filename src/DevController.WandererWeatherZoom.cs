/*
 * Runs the developer console's walk-help, wanderer, weather and zoom commands. Each handler
 * receives the tokenized command with its name at index 0, checks the argument count, and either
 * prints the matching help text or acts on scene objects held in Globals. Wanderer animation
 * sequences and camera zooms run as coroutines that raise exec.count under a lock when they start
 * and lower it when they end, so the counter tracks how many of these actions are still in
 * progress. Weather toggles go straight to WeatherScript.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class DevController : MonoBehaviour
{

	private void	WalkHelp()
	{
		Log(FColor.yellow, "Usage: walk [OPTION]");
		Log("    Walk in any direction");
		Log("    OPTION: left, right, up, down, stop");
    }                 
	
    /// <summary>
    /// Only a lone "show" or "hide" argument toggles the sprite; any other list, even a single
    /// unknown word, is treated as animation names, so "wanderer idle jump" plays idle and then
    /// jump.
    /// </summary>
    private void Wanderer(List<string> parameters)
{
	if (parameters.Count < 2)
	{
		Log(FColor.red, "Bad syntax: missing parameters");
		WandererHelp();
	}
	else if (parameters.Count == 2 && parameters[1].Equals("show"))
	    Globals.caminanteSprite.SetActive(true);
    else if (parameters.Count == 2 && parameters[1].Equals("hide"))
        Globals.caminanteSprite.SetActive(false);
	else
	{
		// Removes the command name from the caller's own list, leaving only animation identifiers
		// for the coroutine.
		parameters.RemoveRange(0, 1);
		StartCoroutine(WandererPlay(parameters));
	}
}
	
	private IEnumerator WandererPlay(List<string> animations)
	{
		lock (exec)
		    exec.count++;
		
		// Shows the waiting cursor for the whole sequence; it is restored only after the last
		// animation has finished.
		Globals.punteroScript.SetPuntero("Puntero-espera");
		foreach (string message in animations)
		{
			if (Globals.caminanteAnimator.GetClipByName(message) != null)
			{
				Globals.caminanteAnimator.Play(message);
				// Waits one full pass of the clip before starting the next one, for example 24
				// frames at 12 fps gives 2 seconds.
				yield return new WaitForSeconds(Globals.caminanteAnimator.CurrentClip.frames.Length
				    / Globals.caminanteAnimator.CurrentClip.fps);
			}
			else
				Log(FColor.purple, "Animation '" + message + "' does not exist");
		}
		Globals.punteroScript.SetPuntero("Puntero");
		lock (exec)
		    exec.count--;
	}

    private void	WandererHelp()
	{
		Log(FColor.yellow, "Usage: wanderer [OPTION] | [STRING]+");
		Log("    Show/hide the wanderer or play a list of wanderer's animations");
		Log("    OPTION: show, hide");
		Log("    STRING: the animation's identifier");
	}

	private void Weather(List<string> parameters)
	{
		if (parameters.Count < 3)
		{
			Log(FColor.red, "Bad syntax: missing parameters");
			WeatherHelp();
			return ;
		}
		else if (parameters.Count == 3)
		{
			// The effect name and the "on"/"off" switch are matched as exact, case-sensitive
			// strings.
			switch (parameters[1])
			{
				case "cloudy":
					if (parameters[2].Equals("on"))
						WeatherScript.Cloudy(true);
					else if (parameters[2].Equals("off"))
						WeatherScript.Cloudy(false);
					else
						Log(FColor.red, "Bad syntax: unknown parameter '" +
						    parameters[2] + "'");
					break;
				case "rain":
					if (parameters[2].Equals("on"))
						WeatherScript.Rain(true);
					else if (parameters[2].Equals("off"))
						WeatherScript.Rain(false);
					else
						Log(FColor.red, "Bad syntax: unknown parameter '" +
						    parameters[2] + "'");
					break;
				case "fog":
					if (parameters[2].Equals("on"))
						WeatherScript.Fog(true);
					else if (parameters[2].Equals("off"))
						WeatherScript.Fog(false);
					else
						Log(FColor.red, "Bad syntax: unknown parameter '" +
						    parameters[2] + "'");
					break;
				case "sun":
					if (parameters[2].Equals("on"))
						WeatherScript.Sun(true);
					else if (parameters[2].Equals("off"))
						WeatherScript.Sun(false);
					else
						Log(FColor.red, "Bad syntax: unknown parameter '" +
						    parameters[2] + "'");
					break;
				default:
					Log(FColor.purple, "Effect '" + parameters[1] + "' does not exist");
					break;
			}
		}
		else 
		{
			Log(FColor.red, "Bad syntax: too much parameters");
			WeatherHelp();
		}
    }

	private void WeatherHelp()
	{
		Log(FColor.yellow, "Usage: weather [STRING] [OPTION]");
		Log("    Enable or disable weather FXs");
		Log("    STRING: The effect's identifier");
		Log("    OPTION:");
		Log("        on: enable the effect");
		Log("        off: disable the effect");
    }

	private void Zoom(List<string> parameters)
    {
		if (parameters.Count < 3)
		{
			Log(FColor.red, "Bad syntax: missing parameters");
			ZoomHelp();
		}
		else if (parameters.Count == 3)
		{
			var factor = 0f;
			var speed = 0f;
			// The factor is parsed first, so when both values are bad only the factor is reported.
			if (!float.TryParse(parameters[1], out factor))
				Log(FColor.red, "Bad syntax: incorrect value '" + parameters[1] +
				    "'. Use a float");
			else if (!float.TryParse(parameters[2], out speed))
				Log(FColor.red, "Bad syntax: incorrect value '" + parameters[2] +
				    "'. Use a float");
			else
				StartCoroutine(CameraZoom(factor, speed));
		}
		else
		{
			Log(FColor.red, "Bad syntax: too much parameters");
			ZoomHelp();
		}
	}
    
	private IEnumerator CameraZoom(float factor, float speed)
	{
		lock (exec)
		    exec.count++;
		
		Globals.zoomScript.Zoom(factor, speed);
		// WaitWhile polls IsActive once per frame, so exec.count stays raised until the zoom has
		// finished.
		yield return new WaitWhile(Globals.zoomScript.IsActive);
		lock (exec)
		    exec.count--;
	}


    private void ZoomHelp()
	{
		Log(FColor.yellow, "Usage: zoom [FLOAT] [FLOAT]");
		Log("    Make zoom with camera");
		Log("    FLOAT: the zoom's factor");
		Log("    FLOAT: the zoom's speed");
    }
}
