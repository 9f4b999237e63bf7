using UnityEngine;

/// <summary>
/// Switches the screen between fullscreen and a window and sets its size, for the developer tools'
/// Camera/Screen panel. The resolutions are the sizes the panel offers.
/// </summary>
public class FullscreenController : MonoBehaviour
{
    public Vector2[] resolutions = new Vector2[] { new Vector2(1920, 1080), new Vector2(1280, 720), new Vector2(960, 540) };

    public bool IsFullscreen()
    {
        return Screen.fullScreen;
    }

    public void Toggle()
    {
        Screen.SetResolution(Screen.width, Screen.height, !Screen.fullScreen);
    }

    public void SetResolution(int width, int height)
    {
        Screen.SetResolution(width, height, Screen.fullScreen);
    }
}
