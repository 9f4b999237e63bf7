/*
 * Completes the partly typed console command held in the command field, and logs the possible
 * continuations when more than one remains. The command is split into words, and the word count
 * chooses a stage: the command name first, then each argument of the command chosen by a switch. A
 * stage that finds a complete word appends an empty word to the list, so the next count block runs
 * in the same call and prints that position's options. Blue log lines echo the completed command
 * after a "> " prompt, and green lines list the choices. Candidates are filtered by prefix, and
 * command is set from GetCommonStart over the matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using tk2dRuntime.TileMap;
using UnityEngine.SceneManagement;
using FMODUnity;

public partial class DevController : MonoBehaviour {
	/// <summary>
	/// Reads and rewrites the command field and writes to the log. It returns nothing. Exact
	/// matches use case-sensitive Contains or Equals, while prefix filtering ignores case. So
	/// "Fade" is not taken as the full command "fade", but it still filters to it.
	/// </summary>
	private void Autocomplete() {
		// List the words of the command
		List<string> parameters = new List<string>(command.Trim().Split(' '));
		// Split gives an empty string for each run of extra spaces and for a trailing space, and
		// these are all dropped. Because of this, "fade " and "fade" give the same list, and an
		// empty last word can only come from the Add("") calls below.
		parameters.RemoveAll(s => s.Equals(""));

		// Nothing is written; suggest the command "help"
		if (parameters.Count == 0) {
			// With no words, the call acts as if "help" had been typed. It echoes that and shows
			// the general help. After the Add the count is 1, so the argument switch further down
			// is skipped.
			Log(FColor.blue, "> help");
			parameters.Add("help");
			Help(parameters);
		}

		// There is only one parameter; the command
		else if (parameters.Count == 1) {
			// A full command name gets an empty second word, so "fade" falls straight into the
			// count-2 stage and lists its first argument. A partial name is completed instead, and
			// the count stays at 1.
			if (!commandsList.Contains(parameters[0])) {
				// For example, with the input "ca", both "cameraloc" and "cameramov" stay in rest,
				// and so the list is printed.
				List<string> rest = commandsList.FindAll(s => s.StartsWith(parameters[0], StringComparison.CurrentCultureIgnoreCase));
				command = GetCommonStart(parameters[0], rest);
				if (rest.Count > 1) {
					Log(FColor.blue, "> " + command);
					// Help gets ["help", prefix], which is the shape of a typed "help" command.
					// The word is removed again so that parameters holds only the prefix. Its
					// count is still 1, which keeps the block below from running.
					parameters.Insert(0, "help");
					Help(parameters);
					parameters.RemoveAt(0);
				}
			} else parameters.Add("");
		}

		// There are parameters; the command (blue) and/or the parameters (green)
		if (parameters.Count > 1) {
			// The cases below are keyed on the exact, case-sensitive command name. An unknown name
			// at this point does nothing.
			switch (parameters[0]) {
				case "help":
					if (parameters.Count == 2) {
						// When "help" was typed alone, the second word is the appended empty
						// string, and it matches every command name.
						List<string> rest = commandsList.FindAll(s => s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
						command = "help " + GetCommonStart(parameters[1], rest);
						if (rest.Count > 1) {
							Log(FColor.blue, "> " + command);
							// This removes that empty word, so Help gets only ["help"] when
							// nothing followed, and ["help", prefix] otherwise.
							parameters.RemoveAll(s => s.Equals(""));
							Help(parameters);
						}
					}
					break;

				case "history":
					if (parameters.Count == 2) {
						// Any word starting with "c" becomes "clear". Other text, such as a typed
						// index, is left unchanged.
						if (parameters[1].StartsWith("c", StringComparison.CurrentCultureIgnoreCase)) command = "history clear";
						else if (parameters[1].Equals("")) {
							command = "history ";
							Log(FColor.blue, "> " + command);
							Log(FColor.green, "clear    INDEX");
						}
					}
					break;

				case "cameraloc":
					if (parameters.Count == 2) {
						// A word starting with "-" selects -reset. Any other word, including the
						// empty one, is replaced by the world position under the mouse, with two
						// decimals for each axis.
						if (parameters[1].StartsWith("-")) command = "cameraloc -reset";
						else command = "cameraloc " + Globals.GetMousePosition().x.ToString("0.00") + " " + Globals.GetMousePosition().y.ToString("0.00");
					}
					break;

				case "cameramov":
					if (parameters.Count == 2) {
						// This works like cameraloc, but a trailing space is kept so that more
						// arguments can follow.
						if (parameters[1].StartsWith("-")) command = "cameramov -reset ";
						else command = "cameramov " + Globals.GetMousePosition().x.ToString("0.00") + " " + Globals.GetMousePosition().y.ToString("0.00") + " ";
					}
					break;

				case "cinematic":
					// Character names
					if (parameters.Count == 2) {
						// The candidates are the identifiers of the cinematicCharacters entries,
						// rebuilt on every call.
						List<string> identifiers = new List<string>();
						foreach (CinematicCharacter character in cinematicCharacters)
							identifiers.Add(character.identifier);

						if (identifiers != null && identifiers.Count > 0) {
							// A known character gets a trailing space and an empty word. That
							// moves to count 3, which fills in the mouse position in this same
							// call.
							if (identifiers.Contains(parameters[1])) {
								command = command.Trim() + " ";
								parameters.Add("");
							} else {
								// Only names that start with the typed prefix, ignoring case, are
								// kept. An unknown prefix leaves the list empty, and command
								// becomes whatever GetCommonStart returns for it.
								identifiers.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
								command = parameters[0] + " " + GetCommonStart(parameters[1], identifiers);
								if (identifiers.Count > 1) {
									Log(FColor.blue, "> " + command);
									identifiers.Sort();
									LogList(identifiers);
								}
							}
						}
					}

					// Characters and their x y positions
					if (parameters.Count == 3) command = "cinematic " + parameters[1] + " " + Globals.GetMousePosition().x.ToString("0.00") + " " + Globals.GetMousePosition().y.ToString("0.00") + " ";
					// At five words, a character and one x y pair are present. A second pair is
					// then added from the current mouse position.
					if (parameters.Count == 5) command = "cinematic " + parameters[1] + " " + parameters[2] + " " + parameters[3] + " " + parameters[4] + " " + Globals.GetMousePosition().x.ToString("0.00") + " " + Globals.GetMousePosition().y.ToString("0.00") + " ";
					break;

				case "fade":
					// Mode
					if (parameters.Count == 2) {
						// Each full mode appends an empty word, so the colour block below prints
						// black and white straight away. The default case completes from the first
						// letter only and does not append a word. Its colour options are therefore
						// shown on the next call.
						switch (parameters[1]) {
							case "in":
							case "out":
								command = "fade " + parameters[1] + " ";
								parameters.Add("");
								break;

							case "":
								command = "fade ";
								Log(FColor.blue, "> " + command);
								Log(FColor.green, "in    out");
								break;

							default:
								if (parameters[1].StartsWith("i", StringComparison.CurrentCultureIgnoreCase)) command = "fade in ";
								else if (parameters[1].StartsWith("o", StringComparison.CurrentCultureIgnoreCase)) command = "fade out ";
								break;
						}
					}

					// Color
					if (parameters.Count == 3) {
						// parameters[2] is empty only when the mode was just completed above.
						// Otherwise the first letter selects the colour.
						if (parameters[2].Equals("")) {
							Log(FColor.blue, "> " + command);
							Log(FColor.green, "black    white");
						} else if (parameters[2].StartsWith("b", StringComparison.CurrentCultureIgnoreCase)) {
							command = "fade " + parameters[1] + " black";
						} else if (parameters[2].StartsWith("w", StringComparison.CurrentCultureIgnoreCase)) {
							command = "fade " + parameters[1] + " white";
						}
					}
					break;

				case "fastfw":
					// Mode
					if (parameters.Count == 2) {
						List<string> rest = new List<string>();
						rest.Add("on"); rest.Add("off");
						// This keeps the states that start with the typed word. For example, "o"
						// keeps both "on" and "off", and "of" keeps only "off".
						rest.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
						// An exact state is already complete, so command stays as typed.
						if (rest.Contains(parameters[1])) break;

						command = parameters[0] + " " + GetCommonStart(parameters[1], rest);
						if (rest.Count > 1) {
							Log(FColor.blue, "> " + command);
							rest.Sort();
							LogList(rest);
						}
					}
					break;

				case "inventory":
					// Mode
					if (parameters.Count == 2) {
						// This uses the same mode scheme as fade, with "add" or "remove" followed
						// by an object identifier.
						switch (parameters[1]) {
							case "add":
							case "remove":
								command = "inventory " + parameters[1] + " ";
								parameters.Add("");
								break;

							case "":
								command = "inventory ";
								Log(FColor.blue, "> " + command);
								Log(FColor.green, "add    remove");
								break;

							default:
								if (parameters[1].StartsWith("a", StringComparison.CurrentCultureIgnoreCase)) command = "inventory add ";
								else if (parameters[1].StartsWith("r", StringComparison.CurrentCultureIgnoreCase)) command = "inventory remove ";
								break;
						}
					}

					// Identifier
					if (parameters.Count == 3) {
						// The identifier candidates are the keys of inventoryObjects. When the
						// mode was just completed, parameters[2] is empty, so every key is listed.
						List<string> identifiers = new List<string>(inventoryObjects.Keys);
						if (identifiers != null && identifiers.Count > 0) {
							identifiers.RemoveAll(s => !s.StartsWith(parameters[2], StringComparison.CurrentCultureIgnoreCase));
							command = "inventory " + parameters[1] + " " + GetCommonStart(parameters[2], identifiers);
							if (identifiers.Count > 1) {
								Log(FColor.blue, "> " + command);
								identifiers.Sort();
								LogList(identifiers);
							}
						}
					}
					break;

				case "invessences":
					// Mode
					if (parameters.Count == 2) {
						switch (parameters[1]) {
							case "add":
							case "remove":
								command = "invessences " + parameters[1] + " ";
								parameters.Add("");
								break;

							case "":
								command = "invessences ";
								Log(FColor.blue, "> " + command);
								Log(FColor.green, "add    remove");
								break;

							default:
								if (parameters[1].StartsWith("a", StringComparison.CurrentCultureIgnoreCase)) command = "invessences add ";
								else if (parameters[1].StartsWith("r", StringComparison.CurrentCultureIgnoreCase)) command = "invessences remove ";
								break;
						}
					}

					// Identifier
					if (parameters.Count == 3) {
						// The essence candidates are read from the essences collection of the
						// ObjetosScript component on Globals.objetos.
						List<string> identifiers = new List<string>(Globals.objetos.GetComponent<ObjetosScript>().essences);
						if (identifiers != null && identifiers.Count > 0) {
							identifiers.RemoveAll(s => !s.StartsWith(parameters[2], StringComparison.CurrentCultureIgnoreCase));
							command = "invessences " + parameters[1] + " " + GetCommonStart(parameters[2], identifiers);
							if (identifiers.Count > 1) {
								Log(FColor.blue, "> " + command);
								identifiers.Sort();
								LogList(identifiers);
							}
						}
					}
					break;

				case "list":
					// Type
					if (parameters.Count == 2) {
						switch (parameters[1]) {
							case "objects":
							case "essences":
							case "characters":
								// No trailing space is added here. The empty word appended below
								// still drives the identifier stage, which sets command to "list
								// TYPE " plus the completion.
								command = "list " + parameters[1];
								parameters.Add("");
								break;

							case "":
								command = "list ";
								Log(FColor.blue, "> " + command);
								Log(FColor.green, "objects    essences    characters");
								break;

							default:
								if (parameters[1].StartsWith("o", StringComparison.CurrentCultureIgnoreCase)) command = "list objects";
								else if (parameters[1].StartsWith("e", StringComparison.CurrentCultureIgnoreCase)) command = "list essences";
								else if (parameters[1].StartsWith("c", StringComparison.CurrentCultureIgnoreCase)) command = "list characters";
								break;
						}
					}

					// Identifier
					if (parameters.Count == 3) {
						// GetListKeys gets the full type word here, while getobj, getchr and
						// getess pass only its first letter.
						List<string> identifiers = GetListKeys(parameters[1]);
						if (identifiers != null && identifiers.Count > 0) {
							identifiers.RemoveAll(s => !s.StartsWith(parameters[2], StringComparison.CurrentCultureIgnoreCase));
							command = "list " + parameters[1] + " " + GetCommonStart(parameters[2], identifiers);
							if (identifiers.Count > 1) {
								Log(FColor.blue, "> " + command);
								identifiers.Sort();
								LogList(identifiers);
							}
						}
					}
					break;

				case "locate":
					if (parameters.Count == 2) {
						// Any argument is replaced by the world mouse position, and nothing is
						// listed.
						command = "locate " + Globals.GetMousePosition().x.ToString("0.00") + " " + Globals.GetMousePosition().y.ToString("0.00");
					}
					break;

				case "lock":
					if (parameters.Count == 2) {
						List<string> rest = new List<string>();
						rest.Add("on"); rest.Add("off");
						rest.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
						// This works like fastfw, where an exact "on" or "off" leaves command as
						// typed.
						if (rest.Contains(parameters[1])) break;

						command = parameters[0] + " " + GetCommonStart(parameters[1], rest);
						if (rest.Count > 1) {
							Log(FColor.blue, "> " + command);
							rest.Sort();
							LogList(rest);
						}
					}
					break;

				case "logo":
					// Mode
					if (parameters.Count == 2) {
						List<string> rest = new List<string>();
						// Unlike the on/off commands, there is no early exit for an exact mode.
						// command is always rebuilt, and a full mode then appends an empty word so
						// the on/off stage lists both states.
						rest.Add("therefore"); rest.Add("trimtangle"); rest.Add("weblinks");
						rest.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
						command = parameters[0] + " " + GetCommonStart(parameters[1], rest);
						if (rest.Count > 1) {
							Log(FColor.blue, "> " + command);
							rest.Sort();
							LogList(rest);
						}

						// Status
						switch (parameters[1]) {
							case "therefore":
							case "trimtangle":
							case "weblinks":
								parameters.Add("");
								break;
						}
					}
					// This is reached either by typing "logo MODE x" or through the empty word
					// appended above. In the second case, both on and off match the empty prefix.
					if (parameters.Count == 3) {
						List<string> rest = new List<string>();
						rest.Add("on"); rest.Add("off");
						rest.RemoveAll(s => !s.StartsWith(parameters[2], StringComparison.CurrentCultureIgnoreCase));
						if (rest.Contains(parameters[2])) break;

						command = parameters[0] + " " + parameters[1] + " " + GetCommonStart(parameters[2], rest);
						if (rest.Count > 1) {
							Log(FColor.blue, "> " + command);
							rest.Sort();
							LogList(rest);
						}
					}
					break;

				case "getobj":
					if (parameters.Count == 2) {
						// Identifier
						List<string> identifiers = GetListKeys("o");
						// An identifier that is already exact is left alone. An empty word lists
						// every key of the chosen kind.
						if (identifiers != null && identifiers.Count > 0 && !identifiers.Contains(parameters[1])) {
							identifiers.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
							command = parameters[0] + " " + GetCommonStart(parameters[1], identifiers);
							if (identifiers.Count > 1) {
								Log(FColor.blue, "> " + command);
								identifiers.Sort();
								LogList(identifiers);
							}
						}
					}
					break;

				case "getchr":
					if (parameters.Count == 2) {
						// Identifier
						List<string> identifiers = GetListKeys("c");
						if (identifiers != null && identifiers.Count > 0 && !identifiers.Contains(parameters[1])) {
							identifiers.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
							command = parameters[0] + " " + GetCommonStart(parameters[1], identifiers);
							if (identifiers.Count > 1) {
								Log(FColor.blue, "> " + command);
								identifiers.Sort();
								LogList(identifiers);
							}
						}
					}
					break;

				case "getess":
					if (parameters.Count == 2) {
						// Identifier
						List<string> identifiers = GetListKeys("e");
						if (identifiers != null && identifiers.Count > 0 && !identifiers.Contains(parameters[1])) {
							identifiers.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
							command = parameters[0] + " " + GetCommonStart(parameters[1], identifiers);
							if (identifiers.Count > 1) {
								Log(FColor.blue, "> " + command);
								identifiers.Sort();
								LogList(identifiers);
							}
						}
					}
					break;

				case "goto":
					if (parameters.Count == 2) {
						// Scenery
						List<string> rest = new List<string>(sceneries);
						// "nowhere" is offered along with the names in sceneries. It is added to a
						// copy, so sceneries itself is not changed.
						rest.Add("nowhere");

						if (rest != null && rest.Count > 0 && !rest.Contains(parameters[1])) {
							rest.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
							command = parameters[0] + " " + GetCommonStart(parameters[1], rest);
							if (rest.Count > 1) {
								Log(FColor.blue, "> " + command);
								rest.Sort();
								LogList(rest);
							}
						}
					}
					break;

				case "mouseto":
					if (parameters.Count == 2) {
						// These coordinates come from Input.mousePosition in screen pixels, with
						// default formatting, unlike the world positions used by the other
						// commands. The count stays at 2, so the flag stages run on a later call.
						command = "mouseto " + Input.mousePosition.x.ToString() + " " + Input.mousePosition.y.ToString() + " ";
					} else if (parameters.Count == 3) {
						// With x and y present, a trailing space and an empty word are added, so
						// the first flag's choices print just below.
						command = command.Trim() + " ";
						parameters.Add("");
					}

					if (parameters.Count == 4) {
						// Full words true or false move on to the second flag in the same call. A
						// prefix of "t" or "f" rewrites the first flag only.
						if (parameters[3].Equals("")) {
							Log(FColor.blue, "> " + command);
							Log(FColor.green, "true    false");
						} else if (parameters[3].Equals("true", StringComparison.CurrentCultureIgnoreCase) || parameters[3].Equals("false", StringComparison.CurrentCultureIgnoreCase)) {
							command = command.Trim() + " ";
							parameters.Add("");
						} else {
							if (parameters[3].StartsWith("t", StringComparison.CurrentCultureIgnoreCase)) command = "mouseto " + parameters[1] + " " + parameters[2] + " true";
							else if (parameters[3].StartsWith("f", StringComparison.CurrentCultureIgnoreCase)) command = "mouseto " + parameters[1] + " " + parameters[2] + " false";
						}
					}

					// The second flag uses the same true/false completion, and command is rebuilt
					// from the first three arguments.
					if (parameters.Count == 5) {
						if (parameters[4].Equals("")) {
							Log(FColor.blue, "> " + command);
							Log(FColor.green, "true    false");
						} else if (parameters[4].StartsWith("t", StringComparison.CurrentCultureIgnoreCase)) {
							command = "mouseto " + parameters[1] + " " + parameters[2] + " " + parameters[3] + " true";
						} else if (parameters[4].StartsWith("f", StringComparison.CurrentCultureIgnoreCase)) {
							command = "mouseto " + parameters[1] + " " + parameters[2] + " " + parameters[3] + " false";
						}
					}
					break;

				case "pause":
					// Status
					if (parameters.Count == 2) {
						// This is the on/off scheme shared with fastfw and lock.
						List<string> rest = new List<string>();
						rest.Add("on"); rest.Add("off");
						rest.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
						if (rest.Contains(parameters[1])) break;

						command = parameters[0] + " " + GetCommonStart(parameters[1], rest);
						if (rest.Count > 1) {
							Log(FColor.blue, "> " + command);
							rest.Sort();
							LogList(rest);
						}
					}
					break;

				case "record":
					// Status
					if (parameters.Count == 2) {
						List<string> rest = new List<string>();
						// Here the pair is start and stop, so "st" keeps both and they are listed
						// sorted.
						rest.Add("start"); rest.Add("stop");
						rest.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
						if (rest.Contains(parameters[1])) break;

						command = parameters[0] + " " + GetCommonStart(parameters[1], rest);
						if (rest.Count > 1) {
							Log(FColor.blue, "> " + command);
							rest.Sort();
							LogList(rest);
						}
					}
					break;

				case "sculpt":
					// Identifier
					if (parameters.Count == 2) {
						List<string> identifiers = new List<string>();
						// The candidates are the names of the GameObjects in estatuas on the
						// TaraumaScript instance.
						foreach (GameObject sculpt in TaraumaScript.GetInstance().estatuas)
							identifiers.Add(sculpt.name);

						if (identifiers != null && identifiers.Count > 0) {
							// An exact name only gets a trailing space. There is no count-3 stage
							// for sculpt, so nothing more is listed.
							if (identifiers.Contains(parameters[1])) {
								command = command.Trim() + " ";
								parameters.Add("");
							} else {
								identifiers.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
								command = parameters[0] + " " + GetCommonStart(parameters[1], identifiers);
								if (identifiers.Count > 1) {
									Log(FColor.blue, "> " + command);
									identifiers.Sort();
									LogList(identifiers);
								}
							}
						}
					}
					break;

				case "setobj":
					// Identifier
					if (parameters.Count == 2) {
						// This uses the same identifier stage as setchr and setess, which take the
						// "o", "c" and "e" key lists.
						List<string> identifiers = GetListKeys("o");
						if (identifiers != null && identifiers.Count > 0) {
							if (identifiers.Contains(parameters[1])) {
								command = command.Trim() + " ";
								parameters.Add("");
							} else {
								identifiers.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
								command = parameters[0] + " " + GetCommonStart(parameters[1], identifiers);
								if (identifiers.Count > 1) {
									Log(FColor.blue, "> " + command);
									identifiers.Sort();
									LogList(identifiers);
								}
							}
						}
					}

					// Type
					if (parameters.Count == 3) {
						// Each full type appends an empty word, which the parameter stage below
						// uses to show its own choices.
						switch (parameters[2]) {
							case "status":
							case "listened":
								command = command.Trim() + " ";
								parameters.Add("");
								break;

							case "":
								command = command.Trim() + " ";
								Log(FColor.blue, "> " + command);
								Log(FColor.green, "status    listened");
								break;

							default:
								// Completion goes by the first letter only: "s" gives status and
								// "l" gives listened. Other text is kept.
								if (parameters[2].StartsWith("s", StringComparison.CurrentCultureIgnoreCase)) command = "setobj " + parameters[1] + " status ";
								else if (parameters[2].StartsWith("l", StringComparison.CurrentCultureIgnoreCase)) command = "setobj " + parameters[1] + " listened ";
								break;
						}
					}

					// Parameter
					if (parameters.Count == 4) {
						switch (parameters[2]) {
							case "status":
								// An empty value shows the free-text STRING option along with the
								// two switches. A lone "-" shows just the switches. "-e" and "-r"
								// complete them.
								if (parameters[3].Equals("")) {
									command = command.Trim() + " ";
									Log(FColor.blue, "> " + command);
									Log(FColor.green, "STRING    -empty    -reset");
								} else if (parameters[3].Equals("-")) {
									Log(FColor.blue, "> " + command);
									Log(FColor.green, "-empty    -reset");
								} else if (parameters[3].StartsWith("-e", StringComparison.CurrentCultureIgnoreCase)) command = "setobj " + parameters[1] + " status -empty";
								else if (parameters[3].StartsWith("-r", StringComparison.CurrentCultureIgnoreCase)) command = "setobj " + parameters[1] + " status -reset";
								break;

							case "listened":
								if (parameters[3].Equals("")) {
									command = command.Trim() + " ";
									Log(FColor.blue, "> " + command);
									Log(FColor.green, "true    false");
								} else if (parameters[3].StartsWith("t", StringComparison.CurrentCultureIgnoreCase)) command = "setobj " + parameters[1] + " listened true";
								else if (parameters[3].StartsWith("f", StringComparison.CurrentCultureIgnoreCase)) command = "setobj " + parameters[1] + " listened false";
								break;
						}

					}
					break;

				case "setchr":
					// Identifier
					if (parameters.Count == 2) {
						List<string> identifiers = GetListKeys("c");
						if (identifiers != null && identifiers.Count > 0) {
							if (identifiers.Contains(parameters[1])) {
								command = command.Trim() + " ";
								parameters.Add("");
							} else {
								identifiers.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
								command = parameters[0] + " " + GetCommonStart(parameters[1], identifiers);
								if (identifiers.Count > 1) {
									Log(FColor.blue, "> " + command);
									identifiers.Sort();
									LogList(identifiers);
								}
							}
						}
					}

					// Type
					if (parameters.Count == 3) {
						// "text" is the only type. Any other word, including an empty one, is
						// replaced by "text " without appending a word, so the value prompt only
						// appears once "text" is present.
						switch (parameters[2]) {
							case "text":
								command = command.Trim() + " ";
								parameters.Add("");
								break;

							default:
								command = "setchr " + parameters[1] + " text ";
								break;
						}
					}

					// Parameter
					if (parameters.Count == 4) {
						switch (parameters[2]) {
							case "text":
								// Any value starting with "-" becomes -reset. Other text is
								// treated as the free string and kept.
								if (parameters[3].Equals("")) {
									command = command.Trim() + " ";
									Log(FColor.blue, "> " + command);
									Log(FColor.green, "STRING    -reset");
								} else if (parameters[3].StartsWith("-")) command = "setchr " + parameters[1] + " text -reset";
								break;
						}
					}
					break;

				case "setess":
					// Identifier
					if (parameters.Count == 2) {
						List<string> identifiers = GetListKeys("e");
						if (identifiers != null && identifiers.Count > 0) {
							if (identifiers.Contains(parameters[1])) {
								command = command.Trim() + " ";
								parameters.Add("");
							} else {
								identifiers.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
								command = parameters[0] + " " + GetCommonStart(parameters[1], identifiers);
								if (identifiers.Count > 1) {
									Log(FColor.blue, "> " + command);
									identifiers.Sort();
									LogList(identifiers);
								}
							}
						}
					}

					// Type
					if (parameters.Count == 3) {
						// This uses the same scheme as setobj, with the types synchronized and
						// amount.
						switch (parameters[2]) {
							case "synchronized":
							case "amount":
								command = command.Trim() + " ";
								parameters.Add("");
								break;

							case "":
								command = command.Trim() + " ";
								Log(FColor.blue, "> " + command);
								Log(FColor.green, "synchronized    amount");
								break;

							default:
								if (parameters[2].StartsWith("s", StringComparison.CurrentCultureIgnoreCase)) command = "setess " + parameters[1] + " synchronized ";
								else if (parameters[2].StartsWith("a", StringComparison.CurrentCultureIgnoreCase)) command = "setess " + parameters[1] + " amount ";
								break;
						}
					}

					// Parameter
					if (parameters.Count == 4) {
						// synchronized takes true, false or -reset. amount takes an integer, and
						// only -reset is offered for it.
						switch (parameters[2]) {
							case "synchronized":
								if (parameters[3].Equals("")) {
									command = command.Trim() + " ";
									Log(FColor.blue, "> " + command);
									Log(FColor.green, "true    false    -reset");
								} else if (parameters[3].StartsWith("t", StringComparison.CurrentCultureIgnoreCase)) command = "setess " + parameters[1] + " synchronized true";
								else if (parameters[3].StartsWith("f", StringComparison.CurrentCultureIgnoreCase)) command = "setess " + parameters[1] + " synchronized false";
								else if (parameters[3].StartsWith("-", StringComparison.CurrentCultureIgnoreCase)) command = "setess " + parameters[1] + " synchronized -reset";
								break;

							// A number typed here is kept as it is, because only a leading "-" is
							// completed.
							case "amount":
								if (parameters[3].Equals("")) {
									command = command.Trim() + " ";
									Log(FColor.blue, "> " + command);
									Log(FColor.green, "INTEGER    -reset");
								} else if (parameters[3].StartsWith("-", StringComparison.CurrentCultureIgnoreCase)) command = "setess " + parameters[1] + " amount -reset";
								break;
						}
					}
					break;

				case "text":
					// Mode
					if (parameters.Count == 2) {
						// "show" gets a trailing space and nothing more. "hide" goes to the
						// default branch and becomes "text hide" with no space.
						switch (parameters[1]) {
							case "show":
								command = command.Trim() + " ";
								break;

							case "":
								command = command.Trim() + " ";
								Log(FColor.blue, "> " + command);
								Log(FColor.green, "show    hide");
								break;

							default:
								if (parameters[1].StartsWith("s", StringComparison.CurrentCultureIgnoreCase)) command = "text show ";
								else if (parameters[1].StartsWith("h", StringComparison.CurrentCultureIgnoreCase)) command = "text hide";
								break;
						}
					}
					break;

				case "time":
					if (parameters.Count == 2) {
						// Moment
						List<string> moments = new List<string>();
						// These eleven moments are the fixed choices. For example, the prefix
						// "mid-" keeps the four mid- names, which are then listed sorted.
						moments.Add("dawn"); moments.Add("day"); moments.Add("dusk"); moments.Add("night");
						moments.Add("mid-dawn"); moments.Add("mid-day"); moments.Add("mid-dusk"); moments.Add("mid-night");
						moments.Add("max-day"); moments.Add("max-dusk"); moments.Add("end-day");
						moments.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
						// An exact moment is already complete, so command stays as typed.
						if (moments.Contains(parameters[1])) break;

						command = parameters[0] + " " + GetCommonStart(parameters[1], moments);
						if (moments.Count > 1) {
							Log(FColor.blue, "> " + command);
							moments.Sort();
							LogList(moments);
						}
					}
					break;

				case "walk":
					if (parameters.Count == 2) {
						// Direction
						List<string> directions = new List<string>();
						// The five directions are fixed. An exact one is skipped by the Contains
						// check below.
						directions.Add("left"); directions.Add("right"); directions.Add("up"); directions.Add("down"); directions.Add("stop");
						if (directions != null && directions.Count > 0 && !directions.Contains(parameters[1])) {
							directions.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
							command = parameters[0] + " " + GetCommonStart(parameters[1], directions);
							if (directions.Count > 1) {
								Log(FColor.blue, "> " + command);
								directions.Sort();
								LogList(directions);
							}
						}
					}
					break;

				case "wanderer":
					if (parameters.Count > 1) {
						List<string> animations = new List<string>();
						// show and hide are offered only at the second word. Later positions offer
						// only animation clip names.
						if (parameters.Count == 2) {
							animations.Add("show"); animations.Add("hide");
						}
						// When the second word is exactly show or hide, nothing is completed at
						// any position.
						if (!parameters[1].Equals("show") && !parameters[1].Equals("hide")) {
							// Clip names come from the library of Globals.caminanteAnimator. Clips
							// with an empty name are skipped.
							foreach (tk2dSpriteAnimationClip clip in Globals.caminanteAnimator.Library.clips) {
								if (!"".Equals(clip.name))
									animations.Add(clip.name);
							}
							// A complete clip name as the last word gets an empty word after it.
							// The empty prefix keeps every candidate, so the full list prints for
							// the next position.
							if (animations.Contains(parameters[parameters.Count - 1])) {
								command = command.Trim() + " ";
								parameters.Add("");
							}
							animations.RemoveAll(s => !s.StartsWith(parameters[parameters.Count - 1], StringComparison.CurrentCultureIgnoreCase));
							// command is rebuilt from every word except the last, and each is
							// followed by a space. Then the completion of the last word is added.
							// This overwrites the trimmed text set just above.
							command = parameters[0] + " ";
							for (int index = 1; index < parameters.Count - 1; index++) {
								command += parameters[index] + " ";
							}
							command = command + GetCommonStart(parameters[parameters.Count - 1], animations);
							if (animations.Count > 1) {
								Log(FColor.blue, "> " + command);
								animations.Sort();
								LogList(animations);
							}
						}
					}
					break;

				case "weather":
					// Identifier
					if (parameters.Count == 2) {
						List<string> identifiers = new List<string>();
						// These four weather kinds are the fixed choices. An exact kind appends an
						// empty word below, which opens the on/off stage.
						identifiers.Add("cloudy"); identifiers.Add("fog"); identifiers.Add("rain"); identifiers.Add("sun");
						identifiers.RemoveAll(s => !s.StartsWith(parameters[1], StringComparison.CurrentCultureIgnoreCase));
						command = parameters[0] + " " + GetCommonStart(parameters[1], identifiers);
						if (identifiers.Count > 1) {
							Log(FColor.blue, "> " + command);
							identifiers.Sort();
							LogList(identifiers);
						}

						// Status
						switch (parameters[1]) {
							case "cloudy":
							case "fog":
							case "rain":
							case "sun":
								parameters.Add("");
								break;
						}
					}
					if (parameters.Count == 3) {
						List<string> rest = new List<string>();
						rest.Add("on"); rest.Add("off");
						rest.RemoveAll(s => !s.StartsWith(parameters[2], StringComparison.CurrentCultureIgnoreCase));
						// An exact "on" or "off" is left as typed. Otherwise the state is
						// completed, and both are listed when more than one still matches.
						if (!rest.Contains(parameters[2])) {
							command = parameters[0] + " " + parameters[1] + " " + GetCommonStart(parameters[2], rest);
							if (rest.Count > 1) {
								Log(FColor.blue, "> " + command);
								rest.Sort();
								LogList(rest);
							}
						}
					}
					break;
			}
		}
	}
}
