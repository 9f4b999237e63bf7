using UnityEngine;

/// <summary>
/// A lamp with several alternative light objects, switched on and off by the scenery scripts.
/// </summary>
public class LuzMultipleScript : MonoBehaviour
{
	public GameObject[] luces;
}
