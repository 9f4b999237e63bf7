/**
 * @file Firmware.cs
 * @brief Cambios de Estado de un objeto y qué hace. Guarda la información del estado actual del objeto, y determina que hace cuando Memento Mori.
 */
using System;

/// <summary>
/// Plain state holder kept per scenery object. Clone copies every field, and all of them are value
/// types or immutable strings, so a clone shares nothing that can change.
/// </summary>
[Serializable]
public class ObjetoEstado
{
	public string Status {get; protected set;}
	public bool StatusChanged {get; protected set;}
    public string initialStatus;
    public int currentDescription;
    public bool listened;
    public bool ignoreMementoMori;

    /// <summary>
    /// Creates an empty object status
    /// </summary>
    private ObjetoEstado() { }

    /// <summary>
    /// Creates a new <c>ObjetoEstado</c> object.
    /// </summary>
    /// <param name="status">Status of the object</param>
    /// <param name="newIgnoreMementoMori">Whether this object should ignore resetting its status when the player performs Memento Mori or not.</param>
    public ObjetoEstado(string status, bool newIgnoreMementoMori = false)
	{
		Status = status;
		StatusChanged = false;
        initialStatus = status;
        currentDescription = 0;
        listened = false;
        ignoreMementoMori = newIgnoreMementoMori;
	}

	/// <summary>
	/// Creates a copy of this <c>ObjetoEstado</c>.
	/// </summary>
	/// <returns>Copy of this <c>ObjetoEstado</c>.</returns>
	public ObjetoEstado Clone()
    {
        // The private parameterless constructor lets Clone set the protected setters through an
        // object initializer.
        return new ObjetoEstado()
        {
            Status = Status,
            StatusChanged = StatusChanged,
            initialStatus = initialStatus,
            currentDescription = currentDescription,
            listened = listened,
            ignoreMementoMori = ignoreMementoMori
        };
	}

	/// <summary>
	/// Executes the kind of "reset" that the object does when the player performs Memento Mori. Changes the object current status to the initial status.
	/// </summary>
	public void MementoMori()
    {
        // Only Status is restored here. StatusChanged, currentDescription and listened survive a
        // Memento Mori, unlike Reset.
        if (!ignoreMementoMori)
        {
            Status = initialStatus;
        }
    }

    /// <summary>
    /// Sets the <c>Status</c> of this object.
    /// </summary>
    /// <param name="status">New status to set.</param>
    /// <param name="newStatus">Whether or not this new status is to be considered as a change from the initial status (default true).</param>
    /// <param name="autosave">Whether or not the game must autosave after this new status is set (default true).</param>
	public void SetStatus(string status, bool newStatus = true, bool autosave = true)
	{
		Status = status;
		// Stored exactly as passed and never compared with initialStatus, so setting the initial
		// status with newStatus true still reports a change.
		StatusChanged = newStatus;
        if (autosave)
        {
            // Only raises the global flag; nothing here clears it.
            Settings.autosave = true;
        }
	}

    /// <summary>
    /// Resets the object to its initial state (as defined in the .CC file).
    /// </summary>
    public void Reset()
    {
        // Unlike MementoMori, this ignores ignoreMementoMori and clears every tracked field.
        Status = initialStatus;
        StatusChanged = false;
        currentDescription = 0;
        listened = false;
    }
}
