/*
 * Holds a character's text state: textId is the current text and initialTextId the one it returns
 * to. Reset always restores it, MementoMori does so unless ignoreMementoMori is set, and Clone
 * copies all three fields.
 */
using System;
using UnityEngine;

[Serializable]
public class PersonajeEstado
{
    public string textId;
    public string initialTextId;
    public bool ignoreMementoMori = false;

    public PersonajeEstado Clone()
    {
        PersonajeEstado personajeEstado = new PersonajeEstado
        {
            textId = textId,
            initialTextId = initialTextId,
            ignoreMementoMori = ignoreMementoMori
        };
        return personajeEstado;
    }

    public void MementoMori()
    {
        if (!ignoreMementoMori)
        {
            textId = initialTextId;
        }
    }

    public void Reset()
    {
        textId = initialTextId;
    }
}
