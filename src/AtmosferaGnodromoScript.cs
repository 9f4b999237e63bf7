/*
 * While this component is enabled, every renderer in capasOcultas is hidden and nubes is
 * deactivated; disabling restores both.
 */
using UnityEngine;

public class AtmosferaGnodromoScript : MonoBehaviour
{
    public MeshRenderer[] capasOcultas;
    public GameObject nubes;

    private void OnEnable()
    {
        foreach (MeshRenderer capa in capasOcultas)
        {
            capa.enabled = false;
            // This sits inside the loop, so an empty capasOcultas leaves the clouds untouched.
            nubes.SetActive(false);
        }
    }

    private void OnDisable()
    {
        foreach (MeshRenderer capa in capasOcultas)
        {
            capa.enabled = true;
            nubes.SetActive(true);
        }
    }

}
