/*
 * Runs the developer console's commands, each getting the command's words split into a list whose
 * first entry is the command word itself. Every command first checks its word count and values
 * through the shared helpers at the top, which log a red error and then the command's usage text,
 * and report unknown identifiers in purple. Valid commands either change game state held in static
 * fields and Settings at once, or start a coroutine. Coroutines that take time raise exec.count
 * under a lock and lower it when they end, and the wait command with no argument holds the script
 * until that count is back to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class DevController : MonoBehaviour
{
    // Checks the number of words (command included): below min logs missing parameters, above max
    // too much parameters, and then the help.
    private bool CheckCount(List<string> parameters, int min, int max, Action help)
    {
        // Because the command word is counted, `cameraloc 1 2` has a count of 3, which the range 2
        // to 3 accepts.
        if (parameters.Count >= min && parameters.Count <= max) return true;
        // The message depends only on which bound failed: a count of 5 against a maximum of 3
        // gives "too much parameters".
        Log(FColor.red, parameters.Count < min ? "Bad syntax: missing parameters" : "Bad syntax: too much parameters");
        help();
        return false;
    }

    private bool ParseFloat(string text, out float value)
    {
        // float.TryParse without a culture argument reads the text in the current culture, so the
        // decimal separator it accepts depends on the machine; on failure value is left at 0.
        if (float.TryParse(text, out value)) return true;
        Log(FColor.red, "Bad syntax: incorrect value '" + text + "'. Use a float");
        return false;
    }

    private bool ParseInt(string text, out int value)
    {
        // On failure value is 0 and the caller returns or shows help; the error line is already
        // logged here.
        if (int.TryParse(text, out value)) return true;
        Log(FColor.red, "Bad syntax: incorrect value '" + text + "'. Use an integer");
        return false;
    }

    private void UnknownParameter(string parameter, Action help)
    {
        // Logs the rejected word before the usage text, so the cause shows above the help.
        Log(FColor.red, "Bad syntax: unknown parameter '" + parameter + "'");
        help();
    }

    // Reads the only parameter of an on/off command: true for on, false for off, null when wrong.
    private bool? OnOff(List<string> parameters, Action help)
    {
        // Exactly one parameter is allowed, and the comparisons are case-sensitive, so `On` or
        // `OFF` count as unknown parameters and return null.
        if (!CheckCount(parameters, 2, 2, help)) return null;
        if (parameters[1].Equals("on")) return true;
        if (parameters[1].Equals("off")) return false;
        UnknownParameter(parameters[1], help);
        return null;
    }

    private void CameraLoc(List<string> parameters)
    {
        // Two forms share this range: two words for `-reset`, three words for a coordinate pair.
        if (!CheckCount(parameters, 2, 3, CameraLocHelp)) return;
        if (parameters.Count == 2)
        {
            // A two-word call only accepts `-reset`; a lone number is reported as an unknown
            // parameter rather than as a missing y.
            if (parameters[1].Equals("-reset"))
                SetCameraPosition(defaultCameraPosition);
            else
                UnknownParameter(parameters[1], CameraLocHelp);
            // Returns so the two-word form never reaches the coordinate parsing below.
            return;
        }
        float x, y;
        // The && stops at the first bad value, so only that one is reported and the camera stays
        // where it is.
        if (ParseFloat(parameters[1], out x) && ParseFloat(parameters[2], out y))
            SetCameraPosition(new Vector2(x, y));
    }
    private void CameraLocHelp()
    {
        Log(FColor.yellow, "Usage: cameraloc [FLOAT] [FLOAT] | -reset");
        Log("    Put the camera at a world position at once");
        Log("    FLOAT: the x and y positions");
        Log("    -reset: back to the default position");
    }

    private void CameraMov(List<string> parameters)
    {
        // This range covers both forms loosely; each branch below narrows it to its own form.
        if (!CheckCount(parameters, 2, 4, CameraMovHelp)) return;
        Vector2 position = defaultCameraPosition;
        // next is the index of the optional speed word: 2 after `-reset`, 3 after a coordinate
        // pair.
        int next = 2;
        if (!parameters[1].Equals("-reset"))
        {
            float x, y;
            // The coordinate form needs 3 or 4 words: `cameramov 5 6 2` gives the position (5, 6)
            // and leaves next at 3, so 2 becomes the speed.
            if (!CheckCount(parameters, 3, 4, CameraMovHelp) || !ParseFloat(parameters[1], out x) || !ParseFloat(parameters[2], out y)) return;
            position = new Vector2(x, y);
            next = 3;
        }
        else if (!CheckCount(parameters, 2, 3, CameraMovHelp)) return;
        // Speed used when no speed word is given; `cameramov -reset 2` has a speed word at index 2
        // and so moves back at speed 2.
        float speed = 1;
        // A speed word that fails to parse ends the command before any movement starts.
        if (parameters.Count > next && !ParseFloat(parameters[next], out speed)) return;
        StartCoroutine(CameraMove(position, speed));
    }

    private IEnumerator CameraMove(Vector2 position, float speed)
    {
        // exec is shared with the other timed commands and WaitSub, so the count changes under its
        // lock.
        lock (exec)
            exec.count++;
        // The move itself is done by the camera mover; this coroutine only lasts as long as the
        // mover reports itself active.
        Globals.moveCamScript.Move(position, speed);
        // WaitWhile checks IsActive once per frame, so the count drops on the first frame after
        // the move ends.
        yield return new WaitWhile(Globals.moveCamScript.IsActive);
        lock (exec)
            exec.count--;
    }
    private void CameraMovHelp()
    {
        Log(FColor.yellow, "Usage: cameramov [FLOAT] [FLOAT] [FLOAT]? | -reset [FLOAT]?");
        Log("    Move the camera to a world position");
        Log("    FLOAT: the x and y positions");
        Log("    FLOAT (optional): the speed, 1 by default");
        Log("    -reset: back to the default position");
    }

    private void Cinematic(List<string> parameters)
    {
        // Only the placing form (4 words) and the placing-and-moving form (7 words) are valid; any
        // count below 7 is reported as missing, so 5 or 6 words get that message too.
        if (parameters.Count != 4 && parameters.Count != 7)
        {
            Log(FColor.red, parameters.Count < 7 ? "Bad syntax: missing parameters" : "Bad syntax: too much parameters");
            CinematicHelp();
            return;
        }
        // The identifier comparison is case-sensitive, and Array.Find yields null when no
        // character matches.
        CinematicCharacter character = Array.Find(cinematicCharacters, c => c.identifier.Equals(parameters[1]));
        if (character == null)
        {
            Log(FColor.purple, "Character '" + parameters[1] + "' does not exist");
            return;
        }
        // speed, x2 and y2 start at 0 only to satisfy definite assignment; they are read only in
        // the 7-word form.
        float x1, y1, speed = 0, x2 = 0, y2 = 0;
        if (!ParseFloat(parameters[2], out x1) || !ParseFloat(parameters[3], out y1)) return;
        // Any bad value of the move part aborts the whole command, so the character is not placed
        // either.
        if (parameters.Count == 7 && (!ParseFloat(parameters[4], out speed) || !ParseFloat(parameters[5], out x2) || !ParseFloat(parameters[6], out y2))) return;
        Transform t = character.character.transform;
        // The character is activated before it is placed, so a hidden character appears at the
        // given spot.
        character.character.SetActive(true);
        // The character's own z is kept, so its draw depth stays as it was.
        t.position = new Vector3(x1, y1, t.position.z);
        // Only the 7-word form starts a movement; the 4-word form just places the character and
        // returns.
        if (parameters.Count == 7)
            StartCoroutine(CinematicMove(t, new Vector3(x2, y2, t.position.z), speed));
    }

    private IEnumerator CinematicMove(Transform t, Vector3 destination, float speed)
    {
        lock (exec)
            exec.count++;
        // A speed of zero or less would never arrive, so it puts the character there at once.
        while (!t.position.Equals(destination))
        {
            // MoveTowards advances at most Time.deltaTime * speed per frame and returns the
            // destination itself once it is that close, which ends the loop: at speed 2 and a 1/30
            // s frame it covers about 0.067 units a frame.
            t.position = speed > 0 ? Vector3.MoveTowards(t.position, destination, Time.deltaTime * speed) : destination;
            yield return null;
        }
        // The count is lowered only after the destination is reached, so a bare wait lasts the
        // whole walk.
        lock (exec)
            exec.count--;
    }
    private void CinematicHelp()
    {
        Log(FColor.yellow, "Usage: cinematic [STRING] [FLOAT] [FLOAT] ([FLOAT] [FLOAT] [FLOAT])?");
        Log("    Place a cinematic character, and move it");
        Log("    STRING: the character's identifier");
        Log("    FLOAT FLOAT: the x and y positions where it is placed");
        Log("    FLOAT (optional): the speed it moves at");
        Log("    FLOAT FLOAT (optional): the x and y positions it moves to");
    }

    private void Clear(List<string> parameters)
    {
        // Only the bare command is accepted; the log text is emptied at once.
        if (parameters.Count == 1)
        {
            log = "";
        }
        else
        {
            Log(FColor.red, "Bad syntax: this command does not accept parameters");
            ClearHelp();
        }
    }
    private void ClearHelp()
    {
        Log(FColor.yellow, "Usage: clear");
        Log("    Clear the log");
    }

    private void Fade(List<string> parameters)
    {
        if (!CheckCount(parameters, 3, 3, FadeHelp)) return;
        // The option is checked before the colour, so with both wrong only the option is reported.
        if (!parameters[1].Equals("in") && !parameters[1].Equals("out"))
            UnknownParameter(parameters[1], FadeHelp);
        else if (!parameters[2].Equals("black") && !parameters[2].Equals("white"))
            UnknownParameter(parameters[2], FadeHelp);
        else
            StartCoroutine(FadeScreen(parameters[1].Equals("in"), parameters[2].Equals("white") ? Color.white : Color.black));
    }

    // Fades the full-screen filter in (covering the game) or out, as the scenery transitions do.
    private IEnumerator FadeScreen(bool fadeIn, Color color)
    {
        lock (exec)
            exec.count++;
        // The full-screen filter object carries the sprite and both fade scripts; this coroutine
        // only sets the colour and switches them on.
        tk2dSprite sprite = Globals.filtroNegro.GetComponent<tk2dSprite>();
        // Only the RGB channels change; the current alpha is kept, and the fade scripts are what
        // change it.
        sprite.color = new Color(color.r, color.g, color.b, sprite.color.a);
        if (fadeIn)
        {
            Globals.filtroNegro.SetActive(true);
            Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
            // The count is held 0.6 seconds, so a bare wait covers the fade before the script goes
            // on.
            yield return new WaitForSeconds(0.6f);
        }
        else
        {
            Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
            yield return new WaitForSeconds(0.6f);
            // After a fade out the filter object is turned off once the 0.6 seconds have passed.
            Globals.filtroNegro.SetActive(false);
        }
        lock (exec)
            exec.count--;
    }
    private void FadeHelp()
    {
        Log(FColor.yellow, "Usage: fade [OPTION] [COLOR]");
        Log("    Fade the whole screen");
        Log("    OPTION: in (cover the screen), out (uncover it)");
        Log("    COLOR: black, white");
    }

    private void FastForward(List<string> parameters)
    {
        // A null result means OnOff has already logged the error, so neither branch runs.
        bool? on = OnOff(parameters, FastForwardHelp);
        if (on == true)
            StartCoroutine(Globals.timeScript.FastForwardSub());
        else if (on == false)
            StartCoroutine(Globals.timeScript.StopFastForward());
    }
    private void FastForwardHelp()
    {
        Log(FColor.yellow, "Usage: fastfw [OPTION]");
        Log("    Start or stop the fast forward of time");
        Log("    OPTION: on, off");
    }

    private void History(List<string> parameters)
    {
        if (!CheckCount(parameters, 1, 2, HistoryHelp)) return;
        int index;
        if (parameters.Count == 1)
        {
            // Lists every entry numbered from 1, the same numbers the INTEGER form takes.
            for (int i = 0; i < history.Count; i++)
            {
                // PadLeft(4) right-aligns the numbers, so entry 12 prints as "  12  " followed by
                // the command.
                Log(FColor.green, (i + 1).ToString().PadLeft(4) + "  " + history[i]);
            }
        }
        else if (parameters[1].Equals("clear"))
        {
            history.Clear();
            // historyIndex is set back to 1 together with the emptied list.
            historyIndex = 1;
        }
        else if (!ParseInt(parameters[1], out index))
        {
            // ParseInt has already logged the bad value; the usage text follows it.
            HistoryHelp();
        }
        else if (index < 1 || index > history.Count)
        {
            Log(FColor.purple, "History entry " + index + " does not exist");
        }
        else
        {
            // The stored line runs again through Execute as a coroutine, just as if it had been
            // typed.
            StartCoroutine(Execute(history[index - 1]));
        }
    }
    private void HistoryHelp()
    {
        Log(FColor.yellow, "Usage: history [clear|INTEGER]?");
        Log("    Without parameters: list the commands run");
        Log("    clear: empty the history");
        Log("    INTEGER: run the command with this number again");
    }

    private void Inventory(List<string> parameters)
    {
        // The item identifier is read before the option is checked, so it is at hand for each
        // branch below.
        if (!CheckCount(parameters, 3, 3, InventoryHelp)) return;
        string item = parameters[2];
        if (!parameters[1].Equals("add") && !parameters[1].Equals("remove"))
            UnknownParameter(parameters[1], InventoryHelp);
        else if (!inventoryObjects.ContainsKey(item))
            Log(FColor.purple, "Object '" + item + "' does not exist");
        // The same guards as the Inventory panel.
        else if (InterfacesCaminanteScript.objectsInv || InterfazArconScript.opened)
            Log(FColor.purple, "Inventory is opened, no changes allowed");
        else if (parameters[1].Equals("add"))
        {
            // Adding stops at Globals.inventoryMax, with InventoryCount giving the number of
            // objects held now.
            if (InventoryCount() < Globals.inventoryMax)
                Settings.inventoryObjects.Add(item);
            else
                Log(FColor.purple, "Inventory is full");
        }
        else if (!Settings.inventoryObjects.Remove(item))
            Log(FColor.purple, "Object '" + item + "' is not in the inventory");
    }
    private void InventoryHelp()
    {
        Log(FColor.yellow, "Usage: inventory [OPTION] [STRING]");
        Log("    Add an object to the inventory or remove it");
        Log("    OPTION: add, remove");
        Log("    STRING: the object's identifier");
    }

    private void InventoryEssences(List<string> parameters)
    {
        // The optional fourth word is the amount; amount stays 1 when it is absent.
        if (!CheckCount(parameters, 3, 4, InventoryEssencesHelp)) return;
        string essence = parameters[2];
        int amount = 1;
        // The checks run in order: option, essence identifier against the ObjetosScript list,
        // amount, then the change itself.
        if (!parameters[1].Equals("add") && !parameters[1].Equals("remove"))
            UnknownParameter(parameters[1], InventoryEssencesHelp);
        else if (!Globals.objetos.GetComponent<ObjetosScript>().essences.Contains(essence))
            Log(FColor.purple, "Essence '" + essence + "' does not exist");
        else if (parameters.Count == 4 && !ParseInt(parameters[3], out amount))
            InventoryEssencesHelp();
        else if (parameters[1].Equals("add"))
            Settings.AddEssence(essence, amount);
        // Never below zero, as the Essences panel.
        else if (!Settings.essences.ContainsKey(essence) || Settings.essences[essence] <= 0)
            Log(FColor.purple, "Essence '" + essence + "' is not in the inventory");
        else
            Settings.RemoveEssence(essence, Math.Min(amount, Settings.essences[essence]));
    }
    private void InventoryEssencesHelp()
    {
        Log(FColor.yellow, "Usage: invessences [OPTION] [STRING] [INTEGER]?");
        Log("    Add essences to the inventory or remove them");
        Log("    OPTION: add, remove");
        Log("    STRING: the essence's identifier");
        Log("    INTEGER (optional): how many, 1 by default");
    }

    private void Lists(List<string> parameters)
    {
        if (!CheckCount(parameters, 1, 1, ListsHelp)) return;
        // The three kinds are printed in this fixed order, each under its yellow heading.
        foreach (string type in new[] { "objects", "essences", "characters" })
        {
            Log(FColor.yellow, type);
            List<string> keys = GetListKeys(type);
            // Sorting changes the list returned by GetListKeys in place before it is printed.
            keys.Sort();
            LogList(keys);
        }
    }
    private void ListsHelp()
    {
        Log(FColor.yellow, "Usage: lists");
        Log("    List the identifiers of all objects, essences and characters");
    }

    private void List(List<string> parameters)
    {
        if (!CheckCount(parameters, 2, 3, ListHelp)) return;
        List<string> keys = GetListKeys(parameters[1]);
        // GetListKeys returns null for a kind it does not know, which is reported as an unknown
        // parameter.
        if (keys == null)
        {
            UnknownParameter(parameters[1], ListHelp);
            return;
        }
        if (parameters.Count == 3)
            keys.RemoveAll(s => !s.StartsWith(parameters[2], StringComparison.CurrentCultureIgnoreCase));
        if (keys.Count == 0)
        {
            // The message tells an empty filter result apart from a kind that has no identifiers
            // at all.
            Log(FColor.purple, parameters.Count == 3 ? "Any identifier starts with '" + parameters[2] + "'" : "There are no " + parameters[1]);
            return;
        }
        keys.Sort();
        LogList(keys);
    }
    private void ListHelp()
    {
        Log(FColor.yellow, "Usage: list [OPTION] [STRING]?");
        Log("    List the identifiers of a kind");
        Log("    OPTION: objects, essences, characters");
        Log("    STRING (optional): list only identifiers starting with STRING");
    }

    // Also called by the Interaction panel and the sound call panel with "locate X Y".
    private void Locate(List<string> parameters)
    {
        // Exactly two coordinates are taken; a bad one ends the command before the walker moves.
        if (!CheckCount(parameters, 3, 3, LocateHelp)) return;
        float x, y;
        if (!ParseFloat(parameters[1], out x) || !ParseFloat(parameters[2], out y)) return;
        // Any walk under way is dropped, so the walker stays where it is put.
        NavegacionScript.SetAuto(false);
        // The two-argument Vector3 sets z to 0, so the walker's depth is reset as well as its
        // position.
        Globals.caminante.transform.position = new Vector3(x, y);
        // The walker is set idle after the move so it does not keep the pose of a walk that was
        // cut off.
        Globals.SetIdle();
    }
    private void LocateHelp()
    {
        Log(FColor.yellow, "Usage: locate [FLOAT] [FLOAT]");
        Log("    Put the wanderer at a world position");
        Log("    FLOAT: the x and y positions");
    }

    private void Lock(List<string> parameters)
    {
        bool? on = OnOff(parameters, LockHelp);
        if (on == null) return;
        // locked is the field HoldLock watches; setting it false ends every running HoldLock on
        // its next frame.
        locked = on.Value;
        if (locked)
        {
            // Each `lock on` starts another HoldLock; all of them stop together once locked turns
            // false.
            StartCoroutine(HoldLock());
        }
        else
        {
            // Unlocking always frees interaction and turns navigation on, whatever they were
            // before the lock.
            InterfacesCaminanteScript.interactionLock = false;
            NavegacionScript.navigation = true;
        }
    }

    // Keeps interaction and navigation locked while locked, even when the game's own scripts
    // release them.
    private IEnumerator HoldLock()
    {
        while (locked)
        {
            // Both flags are written again every frame, so a game script that frees them is undone
            // on the next frame.
            InterfacesCaminanteScript.interactionLock = true;
            NavegacionScript.navigation = false;
            yield return null;
        }
    }
    private void LockHelp()
    {
        Log(FColor.yellow, "Usage: lock [OPTION]");
        Log("    Lock or unlock interaction and navigation");
        Log("    OPTION: on, off");
    }

    private void Logo(List<string> parameters)
    {
        if (!CheckCount(parameters, 3, 3, LogoHelp)) return;
        // Logo identifiers are compared case-sensitively; Array.Find gives null when none matches.
        Logotype logo = Array.Find(logos, l => l.identifier.Equals(parameters[1]));
        if (logo == null)
            Log(FColor.purple, "Logo '" + parameters[1] + "' does not exist");
        else if (parameters[2].Equals("on") || parameters[2].Equals("off"))
            logo.logo.SetActive(parameters[2].Equals("on"));
        else
            UnknownParameter(parameters[2], LogoHelp);
    }
    private void LogoHelp()
    {
        Log(FColor.yellow, "Usage: logo [STRING] [OPTION]");
        Log("    Show or hide a logo");
        Log("    STRING: the logo's identifier");
        Log("    OPTION: on, off");
    }

    private void GetObject(List<string> parameters)
    {
        if (!CheckCount(parameters, 2, 2, GetObjectHelp)) return;
        // Identifiers are looked up in Settings.sceneryObjects as typed, so an unknown key is
        // reported instead of throwing.
        if (!Settings.sceneryObjects.ContainsKey(parameters[1]))
        {
            Log(FColor.purple, "Object '" + parameters[1] + "' does not exist");
            return;
        }
        ObjetoEstado o = Settings.sceneryObjects[parameters[1]];
        Log(FColor.green, parameters[1]);
        // Each field is printed as stored, on its own indented line under the identifier shown in
        // green.
        Log("    status: " + o.Status);
        Log("    initial status: " + o.initialStatus);
        Log("    status changed: " + o.StatusChanged);
        Log("    current description: " + o.currentDescription);
        Log("    listened: " + o.listened);
        Log("    ignore Memento Mori: " + o.ignoreMementoMori);
    }
    private void GetObjectHelp()
    {
        Log(FColor.yellow, "Usage: getobj [STRING]");
        Log("    Show the state of a scenery object");
        Log("    STRING: the object's identifier");
    }

    private void GetCharacter(List<string> parameters)
    {
        if (!CheckCount(parameters, 2, 2, GetCharacterHelp)) return;
        if (!Settings.characters.ContainsKey(parameters[1]))
        {
            Log(FColor.purple, "Character '" + parameters[1] + "' does not exist");
            return;
        }
        PersonajeEstado c = Settings.characters[parameters[1]];
        Log(FColor.green, parameters[1]);
        // Both the current and the initial text identifier are printed, so a change made with
        // setchr can be seen next to what it replaced.
        Log("    text: " + c.textId);
        Log("    initial text: " + c.initialTextId);
        Log("    ignore Memento Mori: " + c.ignoreMementoMori);
    }
    private void GetCharacterHelp()
    {
        Log(FColor.yellow, "Usage: getchr [STRING]");
        Log("    Show the state of a character");
        Log("    STRING: the character's identifier");
    }

    private void GetEssence(List<string> parameters)
    {
        if (!CheckCount(parameters, 2, 2, GetEssenceHelp)) return;
        if (!Settings.essenceObjects.ContainsKey(parameters[1]))
        {
            Log(FColor.purple, "Essence '" + parameters[1] + "' does not exist");
            return;
        }
        EsenciaEstado e = Settings.essenceObjects[parameters[1]];
        Log(FColor.green, parameters[1]);
        Log("    essence: " + e.essence);
        // The current and initial amounts print side by side, matching what `setess ... amount
        // -reset` restores.
        Log("    amount: " + e.amount);
        Log("    initial amount: " + e.initialAmount);
        Log("    synchronized: " + e.synchronized);
    }
    private void GetEssenceHelp()
    {
        Log(FColor.yellow, "Usage: getess [STRING]");
        Log("    Show the state of an essence object");
        Log("    STRING: the essence object's identifier");
    }

    private void GoTo(List<string> parameters)
    {
        if (!CheckCount(parameters, 2, 2, GoToHelp)) return;
        string scenery = parameters[1];
        // `nowhere` skips the dictionary check, since it names no scenery.
        if (!scenery.Equals("nowhere") && !EscenariosScript.dictionary.ContainsKey(scenery))
        {
            Log(FColor.purple, "Scenery '" + scenery + "' does not exist");
            return;
        }
        // As the Sceneries panel; nowhere only leaves the current scenery.
        EscenariosScript.dictionary[Settings.scenery].Reset();
        if (scenery.Equals("nowhere")) return;
        // The walker is moved to the scenery object's position before Settings.scenery names it,
        // so Init runs with both already set.
        Globals.caminante.transform.position = EscenariosScript.dictionary[scenery].transform.position;
        Settings.scenery = scenery;
        EscenariosScript.dictionary[Settings.scenery].Init();
    }
    private void GoToHelp()
    {
        Log(FColor.yellow, "Usage: goto [STRING|nowhere]");
        Log("    Go to a scenery");
        Log("    STRING: the scenery's identifier");
        Log("    nowhere: leave the current scenery without entering another");
    }

    private void MouseTo(List<string> parameters)
    {
        // Coordinates are required; the smooth and click flags are optional and default to false.
        if (!CheckCount(parameters, 3, 5, MouseToHelp)) return;
        float x, y;
        bool smooth = false, click = false;
        if (!ParseFloat(parameters[1], out x) || !ParseFloat(parameters[2], out y)) return;
        // bool.TryParse accepts only true or false, in any letter case; words such as yes or 1 are
        // unknown parameters.
        if (parameters.Count > 3 && !bool.TryParse(parameters[3], out smooth))
            UnknownParameter(parameters[3], MouseToHelp);
        else if (parameters.Count > 4 && !bool.TryParse(parameters[4], out click))
            UnknownParameter(parameters[4], MouseToHelp);
        else
            StartCoroutine(MoveCursorTo(Mathf.RoundToInt(x), Mathf.RoundToInt(y), smooth, click));
    }
    private void MouseToHelp()
    {
        Log(FColor.yellow, "Usage: mouseto [INTEGER] [INTEGER] [BOOL]? [BOOL]?");
        Log("    Move the pointer to a screen position, in pixels from the bottom left");
        Log("    INTEGER: the x and y positions");
        Log("    BOOL (optional): move it gradually, false by default");
        Log("    BOOL (optional): click there, false by default");
    }

    private void Pause(List<string> parameters)
    {
        bool? on = OnOff(parameters, PauseHelp);
        // pause is a static on TimeScript, so the change holds across sceneries until it is set
        // again.
        if (on != null)
            TimeScript.pause = on.Value;
    }
    private void PauseHelp()
    {
        Log(FColor.yellow, "Usage: pause [OPTION]");
        Log("    Pause or play the game time");
        Log("    OPTION: on, off");
    }

    private void ProgressReport(List<string> parameters)
    {
        if (!CheckCount(parameters, 1, 1, ProgressReportHelp)) return;
        // Found dialogues and texts are reduced to their text identifiers before counting.
        int dialogs = CountFound("dialog", Settings.dialogs.Select(t => t.textId));
        int texts = CountFound("text", Settings.texts.Select(t => t.textId));
        int achievements = CountFound("achievement", Settings.achievements);
        int found = dialogs + texts + achievements;
        Log(FColor.green, "Dialogues: " + dialogs + " / " + Globals.total_dialogs);
        Log(FColor.green, "Texts: " + texts + " / " + Globals.total_texts);
        Log(FColor.green, "Achievements: " + achievements + " / " + Globals.total_achievements);
        Log(FColor.cyan, "Total: " + found + " / " + Globals.stats_total +
            (Globals.stats_total > 0 ? " (" + (found * 100 / Globals.stats_total) + "%)" : ""));
    }

    // How many identifiers of one kind of Globals.stats, in every scenery, are among those found.
    private int CountFound(string type, IEnumerable<string> found)
    {
        // The HashSet drops repeated found identifiers and makes each lookup a set test.
        HashSet<string> ids = new HashSet<string>(found);
        // Every scenery's list of this kind is counted separately, so an identifier listed in two
        // sceneries counts twice if found.
        return Globals.stats[type].Values.Sum(list => list.Count(ids.Contains));
    }
    private void ProgressReportHelp()
    {
        Log(FColor.yellow, "Usage: progrep");
        Log("    Show the dialogues, texts and achievements found out of all of them");
    }

    private void Record(List<string> parameters)
    {
        if (!CheckCount(parameters, 2, 2, RecordHelp)) return;
        // Only start and stop are accepted; the checks that follow need the recorder enabled.
        if (!parameters[1].Equals("start") && !parameters[1].Equals("stop"))
            UnknownParameter(parameters[1], RecordHelp);
        else if (!screenRecorder.enabled)
            Log(FColor.purple, "The recorder is not enabled");
        else if (screenRecorder.recording == parameters[1].Equals("start"))
            Log(FColor.purple, screenRecorder.recording ? "Already recording" : "Not recording");
        else
            screenRecorder.ToggleRecording(null);
    }
    private void RecordHelp()
    {
        Log(FColor.yellow, "Usage: record [OPTION]");
        Log("    Start or stop recording the screen");
        Log("    OPTION: start, stop");
    }

    private void Sculpt(List<string> parameters)
    {
        // At least one statue name is needed, and there is no upper limit.
        if (!CheckCount(parameters, 2, int.MaxValue, SculptHelp)) return;
        // Drops the command word, leaving only the statue names.
        List<string> names = parameters.GetRange(1, parameters.Count - 1);
        // With no crypt (TaraumaScript) in the scenery, no statue exists.
        TaraumaScript tarauma = TaraumaScript.GetInstance();
        foreach (string name in names)
        {
            // Every name is checked before any sculpting, so one unknown name cancels the whole
            // command.
            if (tarauma == null || !Array.Exists(tarauma.estatuas, s => s.name.Equals(name)))
            {
                Log(FColor.purple, "Statue '" + name + "' does not exist");
                return;
            }
        }
        // All the names are passed in one call, in the order they were typed.
        tarauma.SculptStatue(names, null);
    }
    private void SculptHelp()
    {
        Log(FColor.yellow, "Usage: sculpt [STRING]+");
        Log("    Sculpt statues in the crypt");
        Log("    STRING: the statue's identifier");
    }

    private void SetObject(List<string> parameters)
    {
        if (!CheckCount(parameters, 4, 4, SetObjectHelp)) return;
        if (!Settings.sceneryObjects.ContainsKey(parameters[1]))
        {
            Log(FColor.purple, "Object '" + parameters[1] + "' does not exist");
            return;
        }
        ObjetoEstado o = Settings.sceneryObjects[parameters[1]];
        bool listened;
        // The field word must be status or listened; any other word is reported before a value is
        // read.
        if (!parameters[2].Equals("status") && !parameters[2].Equals("listened"))
            UnknownParameter(parameters[2], SetObjectHelp);
        else if (parameters[2].Equals("listened"))
        {
            // listened takes a true or false word in any case; any other word is reported and the
            // flag is kept.
            if (bool.TryParse(parameters[3], out listened))
                o.listened = listened;
            else
                UnknownParameter(parameters[3], SetObjectHelp);
        }
        else if (parameters[3].Equals("-reset"))
            o.SetStatus(o.initialStatus, false, false);
        else
            o.SetStatus(parameters[3].Equals("-empty") ? "" : parameters[3], true, false);
    }
    private void SetObjectHelp()
    {
        Log(FColor.yellow, "Usage: setobj [STRING] status [STRING|-empty|-reset] | [STRING] listened [BOOL]");
        Log("    Change the state of a scenery object");
        Log("    STRING: the object's identifier");
        Log("    status: set the status to STRING, to empty or back to the initial one");
        Log("    listened: set whether it was listened to");
    }

    private void SetCharacter(List<string> parameters)
    {
        if (!CheckCount(parameters, 4, 4, SetCharacterHelp)) return;
        if (!Settings.characters.ContainsKey(parameters[1]))
        {
            Log(FColor.purple, "Character '" + parameters[1] + "' does not exist");
            return;
        }
        PersonajeEstado c = Settings.characters[parameters[1]];
        // text is the only field a character has here; any other word is reported.
        if (!parameters[2].Equals("text"))
            UnknownParameter(parameters[2], SetCharacterHelp);
        else
            c.textId = parameters[3].Equals("-reset") ? c.initialTextId : parameters[3];
    }
    private void SetCharacterHelp()
    {
        Log(FColor.yellow, "Usage: setchr [STRING] text [STRING|-reset]");
        Log("    Change the text a character says");
        Log("    STRING: the character's identifier");
        Log("    text: set the text identifier to STRING or back to the initial one");
    }

    private void SetEssence(List<string> parameters)
    {
        if (!CheckCount(parameters, 4, 4, SetEssenceHelp)) return;
        if (!Settings.essenceObjects.ContainsKey(parameters[1]))
        {
            Log(FColor.purple, "Essence '" + parameters[1] + "' does not exist");
            return;
        }
        EsenciaEstado e = Settings.essenceObjects[parameters[1]];
        bool synchronized;
        int amount;
        // The field word picks the branch; an unknown field falls through to the last else.
        if (parameters[2].Equals("synchronized"))
        {
            // -reset is what Reset leaves: not synchronized.
            if (parameters[3].Equals("-reset"))
                e.synchronized = false;
            else if (bool.TryParse(parameters[3], out synchronized))
                e.synchronized = synchronized;
            else
                UnknownParameter(parameters[3], SetEssenceHelp);
        }
        else if (parameters[2].Equals("amount"))
        {
            // `-reset` copies initialAmount back; a bad number is logged by ParseInt and leaves
            // the amount as it was.
            if (parameters[3].Equals("-reset"))
                e.amount = e.initialAmount;
            else if (ParseInt(parameters[3], out amount))
                e.amount = amount;
        }
        else
            UnknownParameter(parameters[2], SetEssenceHelp);
    }
    private void SetEssenceHelp()
    {
        Log(FColor.yellow, "Usage: setess [STRING] synchronized [BOOL|-reset] | [STRING] amount [INTEGER|-reset]");
        Log("    Change the state of an essence object");
        Log("    STRING: the essence object's identifier");
        Log("    synchronized: set whether it is synchronized, -reset for not");
        Log("    amount: set the amount or back to the initial one");
    }

    private void Text(List<string> parameters)
    {
        // The words after show are joined with single spaces and shown with fixed box values and a
        // black colour at 0.7 alpha.
        if (parameters.Count >= 3 && parameters[1].Equals("show"))
            Globals.interfazCuadroTexto.ShowText(string.Join(" ", parameters.GetRange(2, parameters.Count - 2)), 0, 0, 800, 100, 30, new Color(0, 0, 0, 0.7f));
        else if (parameters.Count == 2 && parameters[1].Equals("hide"))
            Globals.interfazCuadroTexto.HideText();
        else if (parameters.Count < 3)
            CheckCount(parameters, 3, 3, TextHelp);
        else
            UnknownParameter(parameters[1], TextHelp);
    }
    private void TextHelp()
    {
        Log(FColor.yellow, "Usage: text show [STRING]+ | text hide");
        Log("    Show a text box at the top of the screen, or hide it");
        Log("    STRING: the words to show");
    }

    private void TimeCmd(List<string> parameters)
    {
        if (!CheckCount(parameters, 2, 2, TimeHelp)) return;
        // Each moment is read from TimeScript.timePeriods by a fixed period key.
        Dictionary<string, TimePeriod> periods = TimeScript.timePeriods;
        float value;
        // The same hours as the TimeButtons of the Config panel.
        switch (parameters[1])
        {
            case "dawn": value = periods["GameDawn"].inStart; break;
            case "day": value = periods["GameDay"].inStart; break;
            case "dusk": value = periods["GameDusk"].inStart; break;
            case "night": value = periods["GameNight"].inStart; break;
            // The mid- moments add 2.25 hours to the period's start: a start of 8 would give
            // 10.25.
            case "mid-dawn": value = periods["GameDawn"].inStart + 2.25f; break;
            case "mid-day": value = periods["GameDay"].inStart + 2.25f; break;
            case "mid-dusk": value = periods["GameDusk"].inStart + 2.25f; break;
            case "mid-night": value = periods["GameNight"].inStart + 2.25f; break;
            case "max-day": value = periods["Sun"].outStart; break;
            case "max-dusk": value = periods["Dusk"].outStart; break;
            case "end-day": value = periods["GameNight"].outEnd; break;
            default:
                Log(FColor.purple, "Moment '" + parameters[1] + "' does not exist");
                return;
        }
        // The order matters: the hour is set, the console's hour text refreshed, the game seconds
        // derived from the hour, and only then is the time script reset.
        TimeScript.hour = value;
        hour = TimeScript.hour.ToString();
        Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
        Globals.timeScript.Reset();
    }
    private void TimeHelp()
    {
        Log(FColor.yellow, "Usage: time [OPTION]");
        Log("    Jump to a moment of the day");
        Log("    OPTION: dawn, day, dusk, night (start of the game periods)");
        Log("            mid-dawn, mid-day, mid-dusk, mid-night (middle of the game periods)");
        Log("            max-day, max-dusk (middle of the sun and dusk effects)");
        Log("            end-day (the ending)");
    }

    private void Wait(List<string> parameters)
    {
        if (!CheckCount(parameters, 1, 2, WaitHelp)) return;
        // -1 marks the bare form, which waits on the running commands instead of a time.
        float seconds = -1;
        if (parameters.Count == 2 && !ParseFloat(parameters[1], out seconds)) return;
        // Set now, so Execute holds the next line from this moment.
        waiting = true;
        StartCoroutine(WaitSub(seconds));
    }

    private IEnumerator WaitSub(float seconds)
    {
        // Any negative value, typed or the default, waits for exec.count to reach zero, so `wait
        // -3` waits on commands too.
        if (seconds < 0)
            yield return new WaitWhile(() => exec.count > 0);
        else
            yield return new WaitForSeconds(seconds);
        // Clearing the flag lets Execute move on to the next script line.
        waiting = false;
    }
    private void WaitHelp()
    {
        Log(FColor.yellow, "Usage: wait [FLOAT]?");
        Log("    Hold the script before its next line");
        Log("    Without parameters: until the running commands end");
        Log("    FLOAT (optional): for these seconds");
    }

    // As the scripted walks: forced navigation holding one direction, until stop.
    private void Walk(List<string> parameters)
    {
        if (!CheckCount(parameters, 2, 2, WalkHelp)) return;
        string direction = parameters[1];
        // The direction is checked before any flag changes, so a bad word leaves the current walk
        // as it is.
        if (!new[] { "left", "right", "up", "down", "stop" }.Contains(direction))
        {
            UnknownParameter(direction, WalkHelp);
            return;
        }
        // Each force flag is set from the direction, so at most one of them is on after any call.
        NavegacionScript.forceLeft = direction.Equals("left");
        NavegacionScript.forceRight = direction.Equals("right");
        NavegacionScript.forceUp = direction.Equals("up");
        NavegacionScript.forceDown = direction.Equals("down");
        // stop clears all four directions and ends forced navigation, handing control back.
        NavegacionScript.forcedNavigation = !direction.Equals("stop");
    }
}
