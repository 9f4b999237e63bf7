/*
 * Switches weather layers (clouds, rain, fog, sun) on and off through static methods and keeps the
 * rain consistent with indoor scenes. Awake copies the inspector objects into statics and stores
 * itself as the instance that schedules delayed calls, so the last component to awaken is the one
 * used. Update hides the front rain indoors and keeps the FMOD LluviaInterior parameter in step
 * with the current scene's indoor flag.
 */
using UnityEngine;
using FMODUnity;

public class WeatherScript : MonoBehaviour
{
	public GameObject nublado;
	public GameObject lluviaFondo;
	public GameObject lluviaFiltro;
	public GameObject niebla;
	public GameObject sol;

	public static GameObject cloudy;
	public static GameObject rainBack;
	public static GameObject rainFront;
	public static GameObject fog;
	public static GameObject sun;
	static WeatherScript instance;
	static SoundManager.SoundEvent rainEvent;

	private float lluviaInterior;

	void Awake()
    {
		instance = this;
		cloudy = nublado;
		rainBack = lluviaFondo;
		rainFront = lluviaFiltro;
		fog = niebla;
		sun = sol;

		rainEvent = new SoundManager.SoundEvent("all", "event:/Ambientes/AmbienteLluvia", SoundManager.SoundEvent.TYPE.GLOBAL, 1);
	}

    void Update()
    {
		// The parameter is read every frame but written only when it disagrees with the scene.
		RuntimeManager.StudioSystem.getParameterByName("LluviaInterior", out lluviaInterior);

		// The indexer throws if the current scenery name is not a key of the dictionary.
		if (Settings.scenery != null && EscenariosScript.dictionary[Settings.scenery].indoor)
		{
			if (rainFront.activeSelf)
				rainFront.SetActive(false);

			if (lluviaInterior == 0)
				RuntimeManager.StudioSystem.setParameterByName("LluviaInterior", 1);
		}
		else 
        {
			// Outdoors, the front layer comes back only if rain is on, which is judged by the back
			// layer.
			if (rainBack.activeSelf && !rainFront.activeSelf)
				rainFront.SetActive(true);

			if (lluviaInterior == 1)
				RuntimeManager.StudioSystem.setParameterByName("LluviaInterior", 0);
		}
	}

	public static void Cloudy(bool active)
	{
		// The day-night script is disabled so it cannot overwrite the alpha during the fade.
		// EnableCloudy or DisableCloudy turns it back on after 0.6 s, and Invoke finds them by
		// name, so renaming them breaks the call.
		Color c = cloudy.GetComponent<DiaNocheColorScript>().GetColor();
		cloudy.GetComponent<DiaNocheColorScript>().enabled = false;
		if (active)
		{
			cloudy.GetComponent<tk2dSprite>().color = new Color(c.r, c.g, c.b, 0);
			cloudy.SetActive(true);
			cloudy.GetComponent<FadeInScript>().enabled = true;
			instance.Invoke("EnableCloudy", 0.6f);
		}
		else 
        {
			cloudy.GetComponent<tk2dSprite>().color = new Color(c.r, c.g, c.b, 1);
			cloudy.GetComponent<FadeOutScript>().enabled = true;
			instance.Invoke("DisableCloudy", 0.6f);
		}
	}

	void EnableCloudy()
	{
		cloudy.SetActive(true);
		cloudy.GetComponent<DiaNocheColorScript>().enabled = true;
	}

	void DisableCloudy()
	{
		cloudy.SetActive(false);
		cloudy.GetComponent<DiaNocheColorScript>().enabled = true;
	}

	public static void Rain(bool active)
	{
		rainBack.SetActive(active);
		rainFront.SetActive(active);
        if (active) 
			SoundManager.StartEvent(rainEvent, SoundManager.SoundEvent.MODE.FADE);
		else 
			SoundManager.StopEvent(rainEvent, SoundManager.SoundEvent.MODE.FADE);
	}
	public static void Fog(bool active)
	{
		if (active)
		{
			fog.SetActive(true);
			fog.GetComponent<FadeInScript>().enabled = true;
		}
		else 
        {
			fog.GetComponent<FadeOutScript>().enabled = true;
			// The fade gets 0.6 s before DisableFog deactivates the object.
			instance.Invoke("DisableFog", 0.6f);
		}
	}

	void DisableFog()
    {
		fog.SetActive(false);
	}

	public static void Sun(bool active)
    {
		sun.SetActive(active);
	}
}
