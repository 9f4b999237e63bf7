using UnityEngine;

/// <summary>
/// Marks a flickering night-lit sprite; treated by SpriteWrapper and the scenery transitions
/// like IluminacionNocheScript.
/// </summary>
public class IluminacionNocheRuidoScript : MonoBehaviour
{
}
