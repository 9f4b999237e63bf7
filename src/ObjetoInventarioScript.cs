/*
 * Holds one inspector flag, selfUsable, for an inventory object.
 */
using UnityEngine;

 public class ObjetoInventarioScript : MonoBehaviour
{
    public bool selfUsable;
}
