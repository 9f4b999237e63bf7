/*
 * Holds the inspector data shared by scene transitions. This covers the source and destination
 * configurations, the navigation, path and object-base objects to switch off and on, the sprite
 * bases to fade out and in, and which TransicionEscenario triggers to disable or enable. ToString
 * flattens the assigned names into one text record.
 */
using UnityEngine;

public class Transicion : MonoBehaviour {

    // escenario origen y destino
    public ConfiguracionEscenario origen, destino;

    // objetos a desactivar
    public GameObject navegacionOff;
    public GameObject caminoOff;
    public GameObject baseObjetosOff;

    // capas a activar
    public GameObject navegacionOn;
    public GameObject caminoOn;
    public GameObject baseObjetosOn;

    // bases a mostrar o esconder
    public GameObject[] basesOut;
    public GameObject[] basesIn;

    // transiciones de escenario a desactivar o activar
    public TransicionEscenario[] desactivarTransiciones;
    public TransicionEscenario[] activarTransiciones;

    /// <summary>
    /// Writes six names, or "null", each followed by ';', in the order navegacionOff, navegacionOn,
    /// caminoOff, caminoOn, baseObjetosOff, baseObjetosOn. Then come the four lists, with each item
    /// ending in '#', separated by ';' and with no final ';'. Example: only navegacionOff "A" and
    /// basesOut [X,Y] set gives "A;null;null;null;null;null;X#Y#;;;". The four arrays must not be
    /// null.
    /// </summary>
    public override string ToString()
    {
        string s = (navegacionOff != null ? navegacionOff.name : "null")        + ";";
        s += (navegacionOn != null ? navegacionOn.name : "null")                + ";";
        s += (caminoOff != null ? caminoOff.name : "null")                      + ";";
        s += (caminoOn != null ? caminoOn.name : "null")                        + ";";
        s += (baseObjetosOff != null ? baseObjetosOff.name : "null")            + ";";
        s += (baseObjetosOn != null ? baseObjetosOn.name : "null")              + ";";
        foreach (GameObject b in basesOut)
            s += b.name         + "#";
        s += ";";
        foreach (GameObject b in basesIn)
            s += b.name         + "#";
        s += ";";
        foreach (TransicionEscenario te in desactivarTransiciones)
            s += te.gameObject.name         + "#";
        s += ";";
        foreach (TransicionEscenario te in activarTransiciones)
            s += te.gameObject.name         + "#";
        return s;
    }
}
