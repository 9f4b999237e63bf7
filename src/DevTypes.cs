using System;
using System.Collections.Generic;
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

/// <summary>
/// A node of the folding trees drawn by the developer tools (sceneries, navigations, sound events).
/// Paths are split on '/', one node per segment, and the last node holds the leaf.
/// </summary>
public class Tree<T>
{
    public string id;
    public List<Tree<T>> children = new List<Tree<T>>();
    public bool opened;
    public T leaf;

    public Tree() { }

    public Tree(string id)
    {
        this.id = id;
    }

    public void CreateNodes(Tree<T> root, string path, T leaf)
    {
        Tree<T> node = root;
        foreach (string segment in path.Split('/'))
        {
            Tree<T> child = node.children.Find(c => c.id.Equals(segment));
            if (child == null)
            {
                child = new Tree<T>(segment);
                node.children.Add(child);
            }
            node = child;
        }
        node.leaf = leaf;
    }

    // Opens or closes the node and all the nodes below it (Ctrl-click).
    public void ExpandAllNodes(Tree<T> node, bool opened)
    {
        node.opened = opened;
        foreach (Tree<T> child in node.children)
        {
            ExpandAllNodes(child, opened);
        }
    }
}

/// <summary>
/// Lock object of the developer console; count is the number of console coroutines running.
/// </summary>
public class ExecMonitor
{
    public int count;
}

/// <summary>
/// Colours of the developer console log, as hex strings without '#'.
/// </summary>
public static class FColor
{
    public const string white = "ffffff";
    public const string green = "66ff66";
    public const string blue = "6699ff";
    public const string cyan = "66ffff";
    public const string pink = "ff99e6";
    public const string purple = "cc88ff";
    public const string red = "ff4d4d";
    public const string yellow = "ffe699";
}

/// <summary>
/// A character the console's cinematic command places and moves, by identifier.
/// </summary>
[Serializable]
public class CinematicCharacter
{
    public string identifier;
    public GameObject character;
}

/// <summary>
/// A logo the console's logo command shows or hides, by identifier.
/// </summary>
[Serializable]
public class Logotype
{
    public string identifier;
    public GameObject logo;
}
