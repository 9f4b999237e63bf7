/*
 * Tracks which part of the prison the walker stands in, the corridor or one of three cells. On
 * entering a new part, it enables the blocking colliders and sets which doors, seals and platform
 * are visible or interactive from there. A cell door counts as closed while its stored status is
 * the empty string, and as open for any other value. The current part is kept in the static zona,
 * shared with SelloPrisionScript, which reads it for the walker's pose and clears it to force a
 * refresh.
 */
using UnityEngine;

public class ZonasPrisionScript : MonoBehaviour, IObjetoDinamico
{
    public Collider2D zonaPasillo;
    public Collider2D zonaIzquierda;
    public Collider2D zonaCentro;
    public Collider2D zonaDerecha;
    public Collider2D pasillo;
    public Collider2D celdaIzquierda;
    public Collider2D celdaCentro;
    public Collider2D celdaDerecha;
    public ObjetoScript plataformaOrd;
    public ObjetoScript puertaIzquierda;
    public ObjetoScript puertaDerecha;
    public ObjetoScript puertaCentro;
    public ObjetoScript[] sellos;

    /// <summary>
    /// Empty until the first Update finds the walker in a zone. Each branch fires only when zona
    /// differs from its own zone, so a layout is applied once on entry, not every frame.
    /// </summary>
    public static string zona = "";

    public void RegisterStatus()
    {
        // The three cell doors start closed, stored with the empty status that IsClosed tests.
        if (!Settings.sceneryObjects.ContainsKey("PuertaCeldaIzquierda"))
            Settings.sceneryObjects.Add("PuertaCeldaIzquierda", new ObjetoEstado("", false));
        if (!Settings.sceneryObjects.ContainsKey("PuertaCeldaCentro"))
            Settings.sceneryObjects.Add("PuertaCeldaCentro", new ObjetoEstado("", false));
        if (!Settings.sceneryObjects.ContainsKey("PuertaCeldaDerecha"))
            Settings.sceneryObjects.Add("PuertaCeldaDerecha", new ObjetoEstado("", false));

        foreach (ObjetoScript s in sellos)
        {
            if (!Settings.sceneryObjects.ContainsKey(s.objectName))
                Settings.sceneryObjects.Add(s.objectName, new ObjetoEstado(s.status, s.ignoreMementoMori));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        // Clearing the zone makes the next Update apply the layout of whatever zone the walker is
        // in.
        zona = "";
    }

    private void Update()
    {
        // Zones are tested in the order corridor, left, centre, right, so where they overlap the
        // earlier one wins; outside all four, nothing changes.
        if (!zona.Equals("pasillo") && zonaPasillo.OverlapPoint(Globals.caminante.transform.position))
        {
            zona = "pasillo";

            // From the corridor only cells with closed doors are blocked, and every closed door
            // and every seal not yet unlocked can be used.
            pasillo.enabled = false;
            celdaIzquierda.enabled = IsClosed("Izquierda");
            celdaCentro.enabled = IsClosed("Centro");
            celdaDerecha.enabled = IsClosed("Derecha");

            plataformaOrd.SetInteractiveOnScenery(true);
            puertaIzquierda.SetInteractiveAndVisibleOnScenery(IsClosed("Izquierda"));
            puertaDerecha.SetInteractiveAndVisibleOnScenery(IsClosed("Derecha"));
            puertaCentro.SetInteractiveAndVisibleOnScenery(IsClosed("Centro"));
            foreach (ObjetoScript s in sellos)
            {
                s.SetInteractiveAndVisibleOnScenery(!"DESBLOQUEADO".Equals(Settings.sceneryObjects[s.objectName].Status));
            }
        }
        else if (!zona.Equals("izquierda") && zonaIzquierda.OverlapPoint(Globals.caminante.transform.position))
        {
            zona = "izquierda";

            // From a cell, the corridor is blocked if this cell's door is closed, and another cell
            // is blocked if either of the two doors involved is closed. For example, in the left
            // cell with the left door open and the centre door closed, the centre cell is blocked
            // and the corridor is not.
            pasillo.enabled = IsClosed("Izquierda");
            celdaIzquierda.enabled = false;
            celdaCentro.enabled = IsClosed("Izquierda") || IsClosed("Centro");
            celdaDerecha.enabled = IsClosed("Izquierda") || IsClosed("Derecha");

            plataformaOrd.SetInteractiveOnScenery(IsOpen("Izquierda"));
            puertaIzquierda.SetInteractiveAndVisibleOnScenery(IsClosed("Izquierda"));
            // Other closed doors stay visible but can be used only when this cell's own door is
            // open.
            puertaDerecha.SetVisibleOnScenery(IsClosed("Derecha"));
            puertaDerecha.SetInteractiveOnScenery(IsClosed("Derecha") && IsOpen("Izquierda"));
            puertaCentro.SetVisibleOnScenery(IsClosed("Centro"));
            puertaCentro.SetInteractiveOnScenery(IsClosed("Centro") && IsOpen("Izquierda"));
            foreach (ObjetoScript s in sellos)
            {
                // Seals not yet unlocked appear only when this cell's door is open.
                s.SetInteractiveAndVisibleOnScenery(IsOpen("Izquierda") && !"DESBLOQUEADO".Equals(Settings.sceneryObjects[s.objectName].Status));
            }
        }
        else if (!zona.Equals("centro") && zonaCentro.OverlapPoint(Globals.caminante.transform.position))
        {
            zona = "centro";

            // The centre and right branches mirror the left one, using their own door as the
            // reference.
            pasillo.enabled = IsClosed("Centro");
            celdaIzquierda.enabled = IsClosed("Centro") || IsClosed("Izquierda");
            celdaCentro.enabled = false;
            celdaDerecha.enabled = IsClosed("Centro") || IsClosed("Derecha");

            plataformaOrd.SetInteractiveOnScenery(IsOpen("Centro"));
            puertaIzquierda.SetVisibleOnScenery(IsClosed("Izquierda"));
            puertaIzquierda.SetInteractiveOnScenery(IsClosed("Izquierda") && IsOpen("Centro"));
            puertaDerecha.SetVisibleOnScenery(IsClosed("Derecha"));
            puertaDerecha.SetInteractiveOnScenery(IsClosed("Derecha") && IsOpen("Centro"));
            puertaCentro.SetInteractiveAndVisibleOnScenery(IsClosed("Centro"));
            foreach (ObjetoScript s in sellos)
            {
                s.SetInteractiveAndVisibleOnScenery(IsOpen("Centro") && !"DESBLOQUEADO".Equals(Settings.sceneryObjects[s.objectName].Status));
            }
        }
        else if (!zona.Equals("derecha") && zonaDerecha.OverlapPoint(Globals.caminante.transform.position))
        {
            zona = "derecha";

            pasillo.enabled = IsClosed("Derecha");
            celdaIzquierda.enabled = IsClosed("Derecha") || IsClosed("Izquierda");
            celdaCentro.enabled = IsClosed("Derecha") || IsClosed("Centro");
            celdaDerecha.enabled = false;

            plataformaOrd.SetInteractiveOnScenery(IsOpen("Derecha"));
            puertaIzquierda.SetVisibleOnScenery(IsClosed("Izquierda"));
            puertaIzquierda.SetInteractiveOnScenery(IsClosed("Izquierda") && IsOpen("Derecha"));
            puertaDerecha.SetInteractiveAndVisibleOnScenery(IsClosed("Derecha"));
            puertaCentro.SetVisibleOnScenery(IsClosed("Centro"));
            puertaCentro.SetInteractiveOnScenery(IsClosed("Centro") && IsOpen("Derecha"));
            foreach (ObjetoScript s in sellos)
            {
                s.SetInteractiveAndVisibleOnScenery(IsOpen("Derecha") && !"DESBLOQUEADO".Equals(Settings.sceneryObjects[s.objectName].Status));
            }
        }
    }

    private bool IsClosed(string id)
    {
        // The key is "PuertaCelda" plus the id, matching the three entries made in RegisterStatus.
        return "".Equals(Settings.sceneryObjects["PuertaCelda" + id].Status);
    }

    private bool IsOpen(string id)
    {
        return !"".Equals(Settings.sceneryObjects["PuertaCelda" + id].Status);
    }
}
