/*
 * Shows and advances the description text of a scenery object in the shared identification panel.
 * Descriptions come from the parent ObjetoScript as a table whose column 0 is the text and column
 * 1 an optional condition, and the chosen row index is stored in Settings.sceneryObjects under the
 * object's name. Execute steps to the next row whose condition holds, shows it, then after a
 * second hands control back to the player unless an action menu is open.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Behaviour for a observation-type scenery object. This is the object that shows the (dynamic) description of a scenery object like an NPC.
/// </summary>
public class ObjetoObservarScript : MonoBehaviour
{
    [HideInInspector]
    public ObjetoScript objetoScript;
	private string objectName;
    private ObjetoEscenarioScript objetoEscenarioScript;

    void Awake()
    {
        // The name keys Settings.sceneryObjects; GetComponentInParent also checks this object
        // itself.
        objectName = GetComponentInParent<ObjetoScript>().objectName;
        objetoScript = GetComponentInParent<ObjetoScript>();
        objetoEscenarioScript = GetComponent<ObjetoEscenarioScript>();
    }

    /// <summary>
    /// Shows the current text description for the scenery object.
    /// </summary>
    /// <param name="prefix">Prefix.</param>
    public void ShowCurrentDescription(string prefix = null)
    {
        objetoScript.LoadDescriptions(false);
        // The index is recomputed from the descriptions and the recorded text references before
        // showing.
        Settings.sceneryObjects[objectName].currentDescription = Globals.GetObjectCurrentDescription(objectName, objetoScript.descriptions, Settings.textRefs);
        if(prefix != null)
        {
            string desc = prefix + " " + objetoScript.descriptions[Settings.sceneryObjects[objectName].currentDescription, 0];
            // With a prefix, line breaks become spaces and the joined text is rewrapped with a
            // limit of 80.
            desc = desc.Replace("\n", " ");
            Globals.textoIdentificacion.GetComponent<TextMesh>().text = Globals.WrapText(desc, 80);
        }
        else
        {
            Globals.textoIdentificacion.GetComponent<TextMesh>().text = objetoScript.descriptions[Settings.sceneryObjects[objectName].currentDescription, 0];
        }
        if(!Globals.interfazIdentificacion.activeSelf)
        {
            Globals.interfazIdentificacion.SetActive(true);
        }
    }

    /// <summary>
    /// Executes the description update for the object. i.e. next description, pointing to different things.
    /// </summary>
    public void Execute()
    {
        StartCoroutine(ExecuteSub());
    }

    private IEnumerator ExecuteSub()
    {
        objetoScript.LoadDescriptions(false);
        // Already on the last row, nothing is searched and the current text is shown again.
        if (Settings.sceneryObjects[objectName].currentDescription < objetoScript.descriptions.GetLength(0) - 1)
        {
            int i = Settings.sceneryObjects[objectName].currentDescription;
            for (int j = i + 1; j < objetoScript.descriptions.GetLength(0); j++)
            {
                bool flag = true;
                string c = objetoScript.descriptions[j, 1];
                if (c != null && c.Trim().Length > 0)
                {
                    string status = Settings.sceneryObjects[objectName].Status;
                    // A 'status:' condition fails when the status is empty or not named in it;
                    // otherwise a 'ref:' condition passes only if one of its 'ref:' lines is
                    // exactly in Settings.textRefs; empty conditions pass.
                    if (c.Contains("status:") && (status == null || status.Equals("") || !c.Contains("status:" + status)))
                    {
                        flag = false;
                    }
                    else if (c.Contains("ref:"))
                    {
                        flag = false;
                        foreach (string l in c.Trim().Split('\n'))
                        {
                            if (l.Contains("ref:"))
                            {
                                if (Settings.textRefs.Contains(l))
                                {
                                    flag = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (flag)
                {
                    i = j;
                    break;
                }
            }
            // If no later row passes, the index stays put. Example: at row 0 with status
            // 'cerrado', a row 1 needing 'status:abierto' is skipped and an unconditioned row 2
            // becomes current.
            Settings.sceneryObjects[objectName].currentDescription = i;
        }
        Globals.interfazIdentificacion.GetComponent<tk2dSpriteAnimator>().Play();
        Globals.textoIdentificacion.GetComponent<TextMesh>().text = objetoScript.descriptions[Settings.sceneryObjects[objectName].currentDescription, 0];
        yield return new WaitForSeconds(1f);
        objetoEscenarioScript.doing = false;
        // With an action menu open, ready, navigation and the lock are left as they are.
        if (!objetoEscenarioScript.actionMenu)
        {
            objetoEscenarioScript.ready = true;
            NavegacionScript.navigation = true;
            InterfacesCaminanteScript.interactionLock = false;
            yield return new WaitForSeconds(0.1f);
            // Esto manda si el mouse seguía estando encima del objeto cuando se terminó de cambiar el texto.
            if (!objetoEscenarioScript.mouseIn && Globals.mouseExitObject)
            {
                Globals.interfazIdentificacion.SetActive(false);
            }
        }
    }
}
