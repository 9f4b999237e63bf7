/*
 * Handles clicks on one tile of a twelve-slot puzzle whose state is a twelve-letter status string,
 * where L marks the empty slot and ABCDEFGHIJKL is the solved order. Clicking a non-empty tile of
 * an unsolved puzzle swaps that tile with the empty slot, saves the new string, redraws the tiles
 * and, once the string is solved, starts the puzzle's Resolver coroutine.
 */
using UnityEngine;

public class ImagenPuzzleReflejos : MonoBehaviour
{
    public InterfazPuzzleReflejos puzzleScript;
    /// <summary>
    /// This tile's position in the status string, from 0 to 11.
    /// </summary>
    public int index;
    private char[] statusArray;
    private string statusString;

    private void OnMouseOver()
    {
        if (!"ABCDEFGHIJKL".Equals(Settings.sceneryObjects[puzzleScript.puzzle.objectName].Status)
            && !Settings.sceneryObjects[puzzleScript.puzzle.objectName].Status.Substring(index, 1).Equals("L"))
            Globals.punteroScript.SetPunteroExt("Puntero-detecta");
    }

    private void OnMouseExit()
    {
        Globals.punteroScript.SetPuntero("Puntero");
    }

    private void OnMouseDown()
    {
        statusString = Settings.sceneryObjects[puzzleScript.puzzle.objectName].Status;
        var emptyIndex = statusString.IndexOf("L");

        if (!"ABCDEFGHIJKL".Equals(statusString) && !statusString.Substring(index, 1).Equals("L"))
        {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SeleccionarObjeto", true);

            statusArray = statusString.ToCharArray();
            // Example: with JIACBDGFEHKL, clicking index 10 finds the empty slot at 11, moves K
            // there and puts L at 10, which gives JIACBDGFEHLK.
            statusArray[emptyIndex] = statusArray[index];
            statusArray[index] = 'L';
            statusString = new string(statusArray);

            Settings.sceneryObjects[puzzleScript.puzzle.objectName].SetStatus(statusString, true, true);
            Globals.punteroScript.SetPuntero("Puntero");
            puzzleScript.Refresh();

            if ("ABCDEFGHIJKL".Equals(statusString))
                StartCoroutine(puzzleScript.Resolver());
        }
    }
}
