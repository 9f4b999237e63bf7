using System;
using UnityEngine;

/// <summary>
/// One panel of the developer tools. The type holds flags such as "tool|vertical" ("tool" gives it
/// a toolbar button, "vertical" or "horizontal" says where it is drawn), the color is a key of the
/// DevController colors (its "_bg" texture paints the panel), and the action draws the body.
/// </summary>
public class Panel
{
    public string label;
    public string type;
    public string color;
    public bool safe; // Drawn even when the game status is not safe
    public Action action;
    public bool mouseover;
    public bool active;
    public Vector2 scrollV;
    public Vector2 scrollH;

    public Panel(string label, string type, string color, bool safe, Action action)
    {
        this.label = label;
        this.type = type;
        this.color = color;
        this.safe = safe;
        this.action = action;
    }
}
