/*
 * Empty MonoBehaviour with no fields or logic of its own.
 */
using UnityEngine;

public class InstantTransition : MonoBehaviour {

}
