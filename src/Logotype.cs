using System;
using UnityEngine;

/// <summary>
/// A logo the console's logo command shows or hides, by identifier.
/// </summary>
[Serializable]
public class Logotype
{
    public string identifier;
    public GameObject logo;
}
