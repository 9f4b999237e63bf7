using UnityEngine;

/// <summary>
/// Marks a sprite lit at night: its colour comes from an IColorDinamico on the same object, and
/// scenery transitions set that colour at once instead of fading it (see SpriteWrapper).
/// </summary>
public class IluminacionNocheScript : MonoBehaviour
{
}
