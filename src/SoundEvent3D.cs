using UnityEngine;

/// <summary>
/// Base of the scenery objects that sound in 3D: the scenery they belong to, the height their
/// sounds are lifted by, and the events they play. Subclasses list their own events.
/// </summary>
public class SoundEvent3D : MonoBehaviour, IEventoSonido
{
    public string scenery;
    public float soundOffsetY;
    public string[] events;

    public virtual string[] GetEventosSonido()
    {
        return events;
    }
}
