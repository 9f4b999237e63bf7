/*
 * Draws an in-game developer panel with Unity's immediate-mode GUI: a time-of-day section of hour
 * buttons and sliders, a collapsible tree of navigation scenarios, and a text console that runs
 * typed or scripted commands. Every time slider reads and writes the shared Settings.seconds and
 * calls Globals.timeScript.Reset() only when the value changed during that draw. Slider
 * backgrounds are generated textures cached in the textures dictionary and rebuilt only when
 * refreshTimeTextures or refreshGamePeriods is set. On the console side, CommandLine hands text to
 * the Execute coroutine, which echoes and records each line, waits while waiting is true, then
 * dispatches on the first word; all output is appended as color-tagged rich text to the single log
 * string.
 */
using FMODUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class DevController : MonoBehaviour
{
    //Muestra los controles de tiempo
    private void Clocks()
    {
        // Width is the screen width minus 255, but never below 1064; for example a 1920-wide
        // screen gives 1665 and a 1280-wide screen gives 1025, which is raised to 1064. Every
        // texture below is built at this width when first created, and only the refresh flags
        // rebuild it.
        int width = (Screen.width - 255) > 1064 ? (Screen.width - 255) : 1064;

        GUILayout.BeginHorizontal();

        GUILayout.BeginVertical(GUILayout.Width(width));

        float auxHour;

        // botones de tiempo
        auxHour = TimeScript.timePeriods["Day"].inStart;
        // Draws 25 hour buttons (i from 0 to 24), so the first and last buttons show the same
        // hour. Labels start at the Day period's inStart and wrap from 24 back to 0; with a start
        // of 6 they read 06 through 23, then 00 through 06.
        for (int i = 0; i <= 24; i++)
        {
            // Buttons are spaced width/24 apart, so button 0 sits at the left edge and button 24
            // at the right edge of the time area.
            float position = i * (width / 24f);
            int compensation = 0;

            // Only the two end buttons are moved, 15 pixels inward.
            switch (i)
            {
                case 0: compensation = 15; break;
                case 24: compensation = -15; break;
            }

            // This is a fixed Rect button, not a layout element, so it takes no layout space; the
            // GUILayout.Space(30) below reserves the room it covers.
            if (GUI.Button(new Rect(position + compensation, 5, 30, 20), auxHour.ToString("00")))
            {
                // A click moves the clock to that hour. It stores the label text, sets
                // TimeScript.hour, converts the hour to game seconds for Settings.seconds, and
                // calls Reset so the time script picks up the jump.
                hour = auxHour.ToString();
                TimeScript.hour = auxHour;
                Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
                Globals.timeScript.Reset();
            }

            auxHour++;
            if (auxHour == 24f)
            {
                auxHour = 0f;
            }
        }

        GUILayout.Space(30);

        // Reloj de d铆a entero
        if (!textures.ContainsKey("fulldayclock"))
        {
            // The full-day ruler texture is built once and reused on later frames.
            textures.Add("fulldayclock", MakeFullDayClockTex(width));
        }

        clock.normal.background = textures["fulldayclock"];
        // Saves the value before the slider draws, so Reset is called only when the user actually
        // dragged this slider and not on every repaint.
        auxSeconds = Settings.seconds;
        // The slider runs from 0 to TimeScript.dayLength, so the thumb position is the current
        // time of day in game seconds.
        Settings.seconds = GUILayout.HorizontalSlider(Settings.seconds, 0, TimeScript.dayLength, clock, clockThumb, GUILayout.Width(width), GUILayout.Height(20));

        if (auxSeconds != Settings.seconds)
        {
            Globals.timeScript.Reset();
        }

        // personalizados
        if (!textures.ContainsKey("daynight"))
        {
            // All six period textures are created together on the first draw, keyed only on the
            // presence of "daynight". That includes "gameperiods", so the lookup further down
            // always finds it.
            textures.Add("daynight", MakeDayNightTexture(width));
            textures.Add("dawn", MakeTimeTexture(width, Color.cyan, "Dawn"));
            textures.Add("sun", MakeTimeTexture(width, Color.yellow, "Sun"));
            textures.Add("dusk", MakeTimeTexture(width, Color.magenta, "Dusk"));
            textures.Add("dayobject", MakeDayNightObjTexture(width));
            textures.Add("gameperiods", MakeGamePeriodsTexture(width));
        }

        // The flag is cleared before rebuilding, so one request causes exactly one rebuild. The
        // new textures replace the dictionary entries. "gameperiods" has its own flag and is not
        // rebuilt here.
        if (refreshTimeTextures)
        {
            refreshTimeTextures = false;

            textures["daynight"] = MakeDayNightTexture(width);
            textures["dawn"] = MakeTimeTexture(width, Color.cyan, "Dawn");
            textures["sun"] = MakeTimeTexture(width, Color.yellow, "Sun");
            textures["dusk"] = MakeTimeTexture(width, Color.magenta, "Dusk");
            textures["dayobject"] = MakeDayNightObjTexture(width);
        }

        if (refreshGamePeriods)
        {
            refreshGamePeriods = false;

            textures["gameperiods"] = MakeGamePeriodsTexture(width);
        }

        // Each call draws a title and a slider bound to the same Settings.seconds. Moving any one
        // of them therefore moves every thumb on the next draw.
        DrawPeriodSlider("Day/Night (time fx)", "daynight", width);
        DrawPeriodSlider("Day/Night (sound, objects, animals...)", "dayobject", width);
        DrawPeriodSlider("Dawn", "dawn", width);
        DrawPeriodSlider("Sun", "sun", width);
        DrawPeriodSlider("Dusk", "dusk", width);

        label.normal.textColor = colors["cyan"];
        GUILayout.Label("Game periods", label);

        clock.normal.background = textures["gameperiods"];
        auxSeconds = Settings.seconds;
        // When maximized, this slider and the period sliders are 40 pixels tall instead of 20; the
        // full-day ruler above keeps 20.
        Settings.seconds = GUILayout.HorizontalSlider(Settings.seconds, 0, TimeScript.dayLength, clock, clockThumb, GUILayout.Width(width), GUILayout.Height(maximized ? 40 : 20));

        if (auxSeconds != Settings.seconds)
        {
            Globals.timeScript.Reset();
        }

        GUILayout.EndVertical();

        GUILayout.Space(15);

        // The time buttons sit in a 200-pixel column to the right of the sliders, separated from
        // them by a 15-pixel gap.
        GUILayout.BeginVertical(GUILayout.Width(200));

        TimeButtons();

        GUILayout.EndVertical();

        GUILayout.EndHorizontal();
    }

    // Dibuja un slider con un t铆tulo arriba
    private void DrawPeriodSlider(string title, string texture, int width)
    {
        // tiempo en seconds
        label.normal.textColor = colors["cyan"];
        GUILayout.Label(title, label);

        // clock is one shared style, so its background must be swapped immediately before each
        // slider is drawn. Otherwise the slider would show whichever texture was assigned last.
        clock.normal.background = textures[texture];
        auxSeconds = Settings.seconds;
        Settings.seconds = GUILayout.HorizontalSlider(Settings.seconds, 0, TimeScript.dayLength, clock, clockThumb, GUILayout.Width(width), GUILayout.Height(maximized ? 40 : 20));
        // Same change-detection pattern as in Clocks: Reset runs only when this slider moved the
        // time.
        if (auxSeconds != Settings.seconds)
        {
            Globals.timeScript.Reset();
        }
    }

    // Dibuja la caja del reloj de un d铆a completo
    private Texture2D MakeFullDayClockTex(int width)
    {
        // The texture is 20 pixels tall, which matches the 20-pixel height of the full-day slider
        // that displays it.
        Texture2D tex = new Texture2D(width, 20);
        Color[] pix = new Color[width * tex.height];

        // Fills the whole texture with opaque dark grey before the tick marks and border are drawn
        // over it.
        for (int i = 0; i < pix.Length; i++)
        {
            pix[i] = new Color(.2f, .2f, .2f, 1);
        }
        tex.SetPixels(pix);

        // primero pintamos las divisiones menores
        int stepRaya = 0;
        // Places 96 ticks across the width, four per hour button interval. stepRaya cycles
        // 0,1,2,3. Step 0 starts at row 1, giving a full-height tick (rows 1 to 18). Step 2 starts
        // at row 10 (9 rows). Steps 1 and 3 start at row 15 (4 rows). So every fourth tick is the
        // tallest and the middle one is medium.
        for (float f = 0; f < width; f += width / 96f)
        {
            int y = 1;
            switch (stepRaya)
            {
                case 0: y = 1; break;
                case 1:
                case 3: y = 15; break;
                case 2: y = 10; break;
            }
            stepRaya++;
            if (stepRaya > 3)
                stepRaya = 0;

            // Each tick stops at height - 2, leaving the top row for the border.
            for (int i = y; i < tex.height - 1; i++)
            {
                tex.SetPixel(Mathf.RoundToInt(f), i, Color.white);
            }
        }

        // pintamos los bordes de color en blanco
        for (int i = 0; i < width; i++)
        {
            tex.SetPixel(i, 0, Color.white);
            tex.SetPixel(i, tex.height - 1, Color.white);
        }
        for (int i = 0; i < tex.height; i++)
        {
            tex.SetPixel(0, i, Color.white);
            tex.SetPixel(width - 1, i, Color.white);
        }

        // Apply uploads the SetPixel changes; without it the pixel writes do not show up on
        // screen.
        tex.Apply();

        return tex;
    }

    // Dibuja un mapa de bits que controla el transcurso del d铆a y la noche mediante su alpha
    private Texture2D MakeDayNightTexture(int width)
    {
        // The strip is one pixel high and is stretched by the slider style. Column i maps to game
        // second i * dayLength / width; with width 1064, column 532 is half a day. That time is
        // converted to an hour, and the Day alpha becomes a grey level, from 0 (black) to 1
        // (white).
        Texture2D tex = new Texture2D(width, 1);
        // This local array hides the colors field (the named-color dictionary) inside this method.
        Color[] colors = new Color[width];

        float value;
        for (int i = 0; i < colors.Length; i++)
        {
            value = TimeScript.GetAlpha(TimeScript.GameSecondsToHour((float)(i * TimeScript.dayLength) / width), "Day");
            colors[i] = new Color(value, value, value, 1);
        }
        tex.SetPixels(colors);
        tex.Apply();

        return tex;
    }

    // Dibuja un mapa de bits que controla si determinados eventos ocurren ( sonidos, ranas, vehiculos...)
    private Texture2D MakeDayNightObjTexture(int width)
    {
        Texture2D tex = new Texture2D(width, 1);
        Color[] colors = new Color[width];

        float value;
        for (int i = 0; i < colors.Length; i++)
        {
            // Same column-to-time mapping as the day/night texture, but it samples the "DayObject"
            // period.
            value = TimeScript.GetAlpha(TimeScript.GameSecondsToHour((float)(i * TimeScript.dayLength) / width), "DayObject");
            colors[i] = new Color(value, value, value, 1);
        }
        tex.SetPixels(colors);
        tex.Apply();

        return tex;
    }

    // Dibuja un mapa de bits que controla cada uno de los tres per铆odos horarios de d铆a
    private Texture2D MakeTimeTexture(int width, Color color, string period)
    {
        Texture2D tex = new Texture2D(width, 1);
        Color[] colors = new Color[width];

        float value;
        for (int i = 0; i < colors.Length; i++)
        {
            value = TimeScript.GetAlpha(TimeScript.GameSecondsToHour((float)(i * TimeScript.dayLength) / width), period);
            // The hue stays fixed and the period's alpha goes into the alpha channel. Where the
            // period is inactive, the pixels are transparent.
            colors[i] = new Color(color.r, color.g, color.b, value);
        }
        tex.SetPixels(colors);
        tex.Apply();

        return tex;
    }


    // Dibuja un mapa de bits que controla los cuatro periodos del juego ( amanecer, d铆a, atardecer y noche )
    private Texture2D MakeGamePeriodsTexture(int width)
    {
        Texture2D tex = new Texture2D(width, 1);
        Color[] colors = new Color[width];

        // Converts the inicioJuego hour to a pixel column, then splits the span up to finJuego
        // into four equal bands. Example: width 1000 with a start at column 250 and an end at
        // column 750 gives bands of 125. Columns 250 to 374 are cyan, 375 to 499 yellow, 500 to
        // 624 magenta, 625 to 749 black, and all others transparent. If finJuego maps before
        // inicioJuego, the band width is negative, no range matches, and the whole strip is
        // transparent.
        float startEvenPeriods = TimeScript.HourToGameSeconds(TimeScript.inicioJuego) * width / TimeScript.dayLength;
        float widthEvenPeriods = ((TimeScript.HourToGameSeconds(TimeScript.finJuego) * width / TimeScript.dayLength) - startEvenPeriods) / 4;

        for (int i = 0; i < colors.Length; i++)
        {
            if (i >= startEvenPeriods && i < startEvenPeriods + widthEvenPeriods)
            {
                colors[i] = Color.cyan;
            }
            else if (i >= startEvenPeriods + widthEvenPeriods && i < startEvenPeriods + widthEvenPeriods * 2)
            {
                colors[i] = Color.yellow;
            }
            else if (i >= startEvenPeriods + widthEvenPeriods * 2 && i < startEvenPeriods + widthEvenPeriods * 3)
            {
                colors[i] = Color.magenta;
            }
            else if (i >= startEvenPeriods + widthEvenPeriods * 3 && i < startEvenPeriods + widthEvenPeriods * 4)
            {
                colors[i] = Color.black;
            }
            else
            {
                colors[i] = new Color(0, 0, 0, 0);
            }
        }
        tex.SetPixels(colors);
        tex.Apply();

        return tex;
    }

    // Dibuja el árbol de navegaciones, con un botón por escenario para reiniciar sus puntos de navegación
    private void NavigationsTree(Tree<NavegacionScript> node, int level)
    {
        // Draws one row per node and recurses into children, indenting 18 pixels per level.
        GUILayout.BeginHorizontal();

        GUILayout.Space(level * 18);

        // Only nodes with children get a +/- toggle. Ctrl-click passes the negated open state to
        // ExpandAllNodes; a plain click flips only this node.
        if (node.children.Count > 0)
        {
            if (Button(node.opened ? "-" : "+", GUI.skin.button, GUILayout.Width(24)))
            {
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    node.ExpandAllNodes(node, !node.opened);
                }
                else
                {
                    node.opened = !node.opened;
                }
            }

            // The shared skin's box alignment is set for this label and then put back, so boxes
            // drawn elsewhere keep centered text.
            GUI.skin.box.alignment = TextAnchor.MiddleLeft;
            GUILayout.Box(node.id);
            GUI.skin.box.alignment = TextAnchor.MiddleCenter;
        }
        else
        {
            GUI.skin.button.alignment = TextAnchor.MiddleLeft;
            // Clicking a leaf removes its "navigationMatrix_" and "objectMatrix_" entries
            // (suffixed with the leaf's identificador) from Settings.sceneriesData, then resets
            // its navigation points.
            if (Button(node.id))
            {
                Settings.sceneriesData.Remove("navigationMatrix" + "_" + node.leaf.identificador);
                Settings.sceneriesData.Remove("objectMatrix" + "_" + node.leaf.identificador);
                node.leaf.ResetNavigationPoints();
            }
            GUI.skin.button.alignment = TextAnchor.MiddleCenter;
        }

        GUILayout.EndHorizontal();

        // Children are drawn after EndHorizontal, so each child gets its own row, and only while
        // this node is open.
        if (node.opened)
        {
            foreach (var child in node.children)
            {
                NavigationsTree(child, level + 1);
            }
        }
    }

    // Dibuja los campos para la escritura de comandos y para mostrar los resultados
    private void Console()
    {
        GUILayout.Space(8);

        GUILayout.BeginHorizontal();

        label.normal.textColor = colors["cyan"];
        // Shows the raw screen mouse position, followed by Globals.GetMousePosition() to two
        // decimals.
        GUILayout.Label(Input.mousePosition.x + ", " + Input.mousePosition.y + " (" + Globals.GetMousePosition().x.ToString("0.00") + ", " + Globals.GetMousePosition().y.ToString("0.00") + ")", label, GUILayout.Width(180));

        if (Button("Clear log"))
        {
            log = "";
        }
        if (Button("Export"))
        {
            // Writes the log, including its color tags, to log.txt under Globals.datapath and
            // opens the file with Process.Start.
            string logPath = Globals.datapath + "/log.txt";
            File.WriteAllText(logPath, log);
            Process.Start(logPath);
        }
        if (Button("Clear history"))
        {
            history.Clear();
            // historyIndex is 1-based: index n shows history[n - 1], and Count + 1 means "past the
            // newest entry". With the history empty, that is 1.
            historyIndex = 1;
        }
        if (Button("Toggle scripting"))
        {
            viewScript = !viewScript;
        }

        GUILayout.EndHorizontal();

        GUILayout.Space(5);

        GUILayout.BeginHorizontal();

        // While the script editor is visible, the log takes half the screen width so the script
        // can fill the rest of the row.
        logScroll = GUILayout.BeginScrollView(logScroll, false, false, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, GUILayout.ExpandHeight(true), viewScript ? GUILayout.Width(Screen.width / 2) : GUILayout.ExpandWidth(true));
        GUILayout.TextArea(log, console, GUILayout.ExpandHeight(true));
        GUILayout.EndScrollView();

        if (viewScript)
        {
            Script();
        }

        GUILayout.EndHorizontal();

        CommandLine();
    }

    // Dibuja la consola para editar el script
    private void Script()
    {
        scriptScroll = GUILayout.BeginScrollView(scriptScroll, false, false, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
        script = GUILayout.TextArea(script, GUILayout.ExpandHeight(true));
        GUILayout.EndScrollView();
    }

    // Dibuja los controles para la seleccion de los comandos y el procesado del string command
    private void CommandLine()
    {
        GUILayout.BeginHorizontal();
        // Naming the field lets the code below check focus by the name "command".
        GUI.SetNextControlName("command");
        command = GUILayout.TextField(command, GUILayout.ExpandWidth(true));

        // autofocus is a one-shot request; clearing it stops the field from taking focus back on
        // every draw.
        if (autofocus)
        {
            GUI.FocusControl("command");
            autofocus = false;
        }

        // Also one-shot: after history recall or autocomplete, this moves the caret to the end of
        // the new text. It acts only while the command field has keyboard focus, because the
        // editor state is fetched for the current keyboard control.
        if (moveTextEnd && "command".Equals(GUI.GetNameOfFocusedControl()))
        {
            ((TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl)).MoveTextEnd();
            moveTextEnd = false;
        }

        if (Button("Clear", GUI.skin.button, GUILayout.Width(100)))
        {
            command = "";
        }
        // Typed commands run with the defaults (prompt on, script off), so they are echoed, stored
        // in history, and the field is cleared.
        if (Button("Execute", GUI.skin.button, GUILayout.Width(100)))
        {
            StartCoroutine(Execute(command));
        }

        if (viewScript)
        {
            GUILayout.Space(50);
            GUILayout.Label("Script", GUILayout.Width(50));
            if (Button("Clear", GUI.skin.button, GUILayout.Width(100)))
            {
                script = "";
            }
            if (Button("Execute", GUI.skin.button, GUILayout.Width(100)))
            {
                // Script runs echo each line but pass script as true, so the script text is kept
                // and none of its lines enter the history.
                StartCoroutine(Execute(script, true, true));
            }
            if (Button("Export", GUI.skin.button, GUILayout.Width(100)))
            {
                string scriptPath = Globals.datapath + "/script.txt";
                File.WriteAllText(scriptPath, script);
                Process.Start(scriptPath);
            }
        }

        // Key handling applies only while the command field is focused, so keys typed in the
        // script area are ignored here.
        if ("command".Equals(GUI.GetNameOfFocusedControl()) && Event.current.isKey)
        {
            if (Event.current.keyCode == (KeyCode.Return))
            {
                StartCoroutine(Execute(command));
            }
            else if (Event.current.keyCode == KeyCode.UpArrow && historyIndex > 1 && history.Count > 0)
            {
                historyIndex--;
                command = history[historyIndex - 1];
                moveTextEnd = true;
            }
            else if (Event.current.keyCode == KeyCode.DownArrow)
            {
                // From index 1, Down goes to 2 and shows "b". At index 2 (equal to Count) it goes
                // to 3 and clears the field, returning to the empty line past the newest entry.
                if (historyIndex < history.Count)
                {
                    historyIndex++;
                    command = history[historyIndex - 1];
                    moveTextEnd = true;
                }
                else if (historyIndex == history.Count)
                {
                    historyIndex++;
                    command = "";
                }
            }
            else if (Event.current.character == '\t')
            {
                // Consuming the tab event keeps it from reaching the text field before
                // Autocomplete runs.
                Event.current.Use();
                Autocomplete();
                moveTextEnd = true;
            }
        }
        GUILayout.EndHorizontal();
    }

    // Imprime un texto en el log con un color
    private void Log(string color, string text, bool newline = true)
    {
        // Wraps the text in a rich-text color tag, with the hex code passed without '#'. With
        // newline false, the text is appended to the current line; LogList uses this to build
        // columns.
        log = log + (newline ? "\n" : "") + "<color=#" + color + ">" + text + "</color>";
        // A y of positive infinity is clamped by the scroll view, so the log jumps to its newest
        // line.
        logScroll.y = float.PositiveInfinity;
    }

    // Imprime un texto en el log, en color blanco
    private void Log(string text, bool newline = true)
    {
        Log(FColor.white, text, newline);
    }

    // Imprime una lista en el log
    private void LogList(List<string> list)
    {
        // hacemos que sea un m煤ltiplo de 4, para mostrar el n煤mero de columnas adecuado
        int modFour = list.Count % 4;
        // Pads the caller's list in place with empty strings up to a multiple of four. For
        // example, 10 items get 2 blanks, giving 12 items and a quarter of 3.
        if (modFour != 0)
        {
            for (int i = 0; i < 4 - modFour; i++)
            {
                list.Add("");
            }
        }

        // hallamos la cadena m谩s larga de la lista, para alinear las columnas
        int maxLength = GetMaxLength(list);

        // partimos la lista en 4 listas para poder listar las columnas juntas
        List<string>[] aux = new List<string>[4];
        // The columns are filled column by column: column k holds items k*quarter to k*quarter +
        // quarter - 1. With 12 items, row 0 prints items 0, 3, 6 and 9.
        int quarter = list.Count / 4;
        for (int i = 0; i < 4; i++)
        {
            aux[i] = list.GetRange(i * quarter, quarter);
        }

        // pintamos las lista
        for (int i = 0; i < quarter; i++)
        {
            // The first cell of each row starts a new line and the other three are appended to it.
            // Every cell is padded to the longest entry plus 4, so the columns line up.
            Log(FColor.green, aux[0][i].PadRight(maxLength + 4));
            Log(FColor.green, aux[1][i].PadRight(maxLength + 4), false);
            Log(FColor.green, aux[2][i].PadRight(maxLength + 4), false);
            Log(FColor.green, aux[3][i].PadRight(maxLength + 4), false);
        }
    }

    // Devuelve la longitud de la cadena m谩s larga de una lista
    private int GetMaxLength(List<string> list)
    {
        // Returns 0 for an empty list.
        int maxLength = 0;
        foreach (var word in list)
        {
            if (word.Length > maxLength)
            {
                maxLength = word.Length;
            }
        }

        return maxLength;
    }

    // Ejecuta un string con varios comandos separados por '\n'
    private IEnumerator Execute(string commands, bool prompt = true, bool script = false)
    {
        // Splits on '\n' only; a trailing '\r' from Windows line endings is removed later by Trim.
        string[] cmds = commands.Split('\n');

        // si ejecutamos un script, cerramos la consola para observar su comportamiento
        if (cmds.Length > 1)
        {
            // Any input with more than one line hides the panel, including a single command
            // followed by a newline, since "a\n" splits into two parts.
            active = false;
        }

        for (int j = 0; j < cmds.Length; j++)
        {
            // Empty lines and lines starting with '#' are skipped completely: they are not echoed,
            // recorded or run.
            string line = cmds[j].Trim();

            // si no es l铆nea vac铆a ni instrucci贸n de comentario
            if (!line.Equals("") && !line.StartsWith("#"))
            {
                // imprimimos la instrucci贸n con prompt
                if (prompt)
                {
                    Log(FColor.blue, "> " + line);
                }

                if (!script)
                {
                    // Limpiamos el campo donde hemos escrito el comando, si es que lo hemos escrito
                    // en lugar de copiarlo un script cargado, el cu谩l no modifica el comando
                    command = "";

                    // a帽adimos el comando al historial
                    if (prompt)
                    {
                        history.Add(line);
                        // After recording, the history index points past the newest entry, so the
                        // next Up shows this line.
                        historyIndex = history.Count + 1;
                    }
                }

                List<string> parameters = new List<string>(line.Split(' '));

                // Empty tokens from repeated spaces are dropped. Because the line is trimmed and
                // non-empty, parameters[0] always exists and is the command name. The coroutine
                // then waits while waiting is true, so a command that sets it holds back every
                // later line of the batch.
                parameters.RemoveAll(s => s.Equals(""));

                // si estamos esperando, no hacemos nada hasta que sea false waiting
                yield return new WaitWhile(() => waiting);

                // procesamos el comando
                switch (parameters[0])
                {
                    // Dispatch is a case-sensitive match on the first word; anything else logs
                    // "Command not found" in red. parameters still contains the command name, so
                    // each handler counts it as one.
                    case "help": Help(parameters); break;
                    case "abortdiag": AbortDiag(parameters); break;
                    case "cameraloc": CameraLoc(parameters); break;
                    case "cameramov": CameraMov(parameters); break;
                    case "cinematic": Cinematic(parameters); break;
                    case "clear": Clear(parameters); break;
                    case "fade": Fade(parameters); break;
                    case "fastfw": FastForward(parameters); break;
                    case "history": History(parameters); break;
                    case "inventory": Inventory(parameters); break;
                    case "invessences": InventoryEssences(parameters); break;
                    case "lists": Lists(parameters); break;
                    case "list": List(parameters); break;
                    case "locate": Locate(parameters); break;
                    case "lock": Lock(parameters); break;
                    case "logo": Logo(parameters); break;
                    case "getobj": GetObject(parameters); break;
                    case "getchr": GetCharacter(parameters); break;
                    case "getess": GetEssence(parameters); break;
                    case "goto": GoTo(parameters); break;
                    case "mouseto": MouseTo(parameters); break;
                    case "pause": Pause(parameters); break;
                    case "progrep": ProgressReport(parameters); break;
                    case "record": Record(parameters); break;
                    case "sculpt": Sculpt(parameters); break;
                    case "setobj": SetObject(parameters); break;
                    case "setchr": SetCharacter(parameters); break;
                    case "setess": SetEssence(parameters); break;
                    case "text": Text(parameters); break;
                    case "time": TimeCmd(parameters); break;
                    case "wait": Wait(parameters); break;
                    case "walk": Walk(parameters); break;
                    case "wanderer": Wanderer(parameters); break;
                    case "weather": Weather(parameters); break;
                    case "zoom": Zoom(parameters); break;
                    default: Log(FColor.red, "Command not found"); break;
                }
            }
        }
    }

    // Consoleinfo
    private void Help(List<string> parameters)
    {
        // Every help column is padded to the longest command name plus 4.
        int maxLength = GetMaxLength(commandsList);
        string aux = commandsList[0].PadRight(maxLength + 4);

        // help (no parameters)
        if (parameters.Count == 1)
        {
            // Starts a new log line whenever the first letter changes, so adjacent commands that
            // share an initial share a row. For example, "cameraloc cameramov cinematic clear"
            // would form one row and "fade fastfw" the next.
            for (int i = 1; i < commandsList.Count; i++)
            {
                if (!aux.Substring(0, 1).Equals(commandsList[i].Substring(0, 1)))
                {
                    Log(FColor.green, aux);
                    aux = "";
                }
                aux += commandsList[i].PadRight(maxLength + 4);
            }
            Log(FColor.green, aux);
        }
        // help COMMAND or help STRING
        else if (parameters.Count == 2)
        {
            // test COMMAND
            if (commandsList.Contains(parameters[1]))
            {
                // An exact command name shows that command's usage text. A name in commandsList
                // with no case here prints nothing.
                switch (parameters[1])
                {
                    case "help":
                        HelpHelp();
                        break;

                    case "abortdiag":
                        AbortDiagHelp();
                        break;

                    case "cameraloc":
                        CameraLocHelp();
                        break;

                    case "cameramov":
                        CameraMovHelp();
                        break;

                    case "cinematic":
                        CinematicHelp();
                        break;

                    case "clear":
                        ClearHelp();
                        break;

                    case "fade":
                        FadeHelp();
                        break;

                    case "fastfw":
                        FastForwardHelp();
                        break;

                    case "history":
                        HistoryHelp();
                        break;

                    case "inventory":
                        InventoryHelp();
                        break;

                    case "invessences":
                        InventoryEssencesHelp();
                        break;

                    case "lists":
                        ListsHelp();
                        break;

                    case "list":
                        ListHelp();
                        break;

                    case "locate":
                        LocateHelp();
                        break;

                    case "lock":
                        LockHelp();
                        break;

                    case "logo":
                        LogoHelp();
                        break;

                    case "getobj":
                        GetObjectHelp();
                        break;

                    case "getchr":
                        GetCharacterHelp();
                        break;

                    case "getess":
                        GetEssenceHelp();
                        break;

                    case "goto":
                        GoToHelp();
                        break;

                    case "mouseto":
                        MouseToHelp();
                        break;

                    case "pause":
                        PauseHelp();
                        break;

                    case "progrep":
                        ProgressReportHelp();
                        break;

                    case "record":
                        RecordHelp();
                        break;

                    case "sculpt":
                        SculptHelp();
                        break;

                    case "setobj":
                        SetObjectHelp();
                        break;

                    case "setchr":
                        SetCharacterHelp();
                        break;

                    case "setess":
                        SetEssenceHelp();
                        break;

                    case "text":
                        TextHelp();
                        break;

                    case "time":
                        TimeHelp();
                        break;

                    case "wait":
                        WaitHelp();
                        break;

                    case "walk":
                        WalkHelp();
                        break;

                    case "wanderer":
                        WandererHelp();
                        break;

                    case "weather":
                        WeatherHelp();
                        break;

                    case "zoom":
                        ZoomHelp();
                        break;
                }
            }
            // test STRING
            else
            {
                // Any argument that is not an exact command name is treated as a case-insensitive
                // prefix, and every matching command is listed on one line.
                aux = "";
                bool comienza = false;
                foreach (var word in commandsList)
                {
                    if (word.StartsWith(parameters[1], StringComparison.OrdinalIgnoreCase))
                    {
                        comienza = true;
                        aux += word.PadRight(maxLength + 4);
                    }
                }

                if (comienza)
                {
                    Log(FColor.green, aux);
                }
                else
                {
                    Log(FColor.purple, "Any command starts with '" + parameters[1] + "'");
                }
            }
        }
        // muchos par谩metros
        else
        {
            // Three or more tokens, that is two or more arguments, are rejected, and the usage
            // text is shown.
            Log(FColor.red, "Bad syntax: too much parameters");
            HelpHelp();
        }
    }
    /// <summary>
    /// Usage text for help, also shown after a syntax error.
    /// </summary>
    private void HelpHelp()
    {
        Log(FColor.yellow, "Usage: help [COMMAND|STRING]?");
        Log("    Without parameters: list all available commands");
        Log("    COMMAND (optional): show usage help about this COMMAND");
        Log("    STRING (optional): list commands starting with STRING");
    }

    private void AbortDiag(List<string> parameters)
    {
        if (parameters.Count == 1)
        {
            // Sets the abort flag on the InterfazDialogosScript of Globals.interfazDialogos. Any
            // argument after the command name is rejected.
            Globals.interfazDialogos.GetComponent<InterfazDialogosScript>().abort = true;
        }
        else
        {
            Log(FColor.red, "Bad syntax: this command does not accept parameters");
            AbortDiagHelp();
        }
    }
    private void AbortDiagHelp()
    {
        // Usage text for abortdiag, shown after a syntax error or by "help abortdiag".
        Log(FColor.yellow, "Usage: abortdiag");
        Log("    Abort a dialogue");
    }
}
