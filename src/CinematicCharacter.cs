using System;
using UnityEngine;

/// <summary>
/// A character the console's cinematic command places and moves, by identifier.
/// </summary>
[Serializable]
public class CinematicCharacter
{
    public string identifier;
    public GameObject character;
}
