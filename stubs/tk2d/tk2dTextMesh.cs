// Stand-in for 2D Toolkit's tk2dTextMesh (see README): text and colour are kept as data, nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
}
