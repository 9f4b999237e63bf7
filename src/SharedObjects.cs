/*
 * Inspector lists of objects and script holders that the transitions treat as shared between
 * object bases.
 */
using UnityEngine;

public class SharedObjects : MonoBehaviour {

    public ObjetoScript[] sharedObjects;
    public GameObject[] sharedScripts;
}
