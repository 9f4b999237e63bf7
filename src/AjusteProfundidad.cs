/*
 * Empty MonoBehaviour base for the depth-adjusting components, tagged with IDebugLines.
 */
using UnityEngine;

public class AjusteProfundidad : MonoBehaviour, IDebugLines {

}
