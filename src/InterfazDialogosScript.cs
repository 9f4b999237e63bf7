/*
 * Runs a dialog box that types a sequence of text pages one character at a time. Open locks
 * navigation and interaction, waits out any zoom, fades or snaps in and logs the dialog, and only
 * then sets writing and opened. After that, Update advances the typing and reads input, and
 * NextDesc either completes the current page, moves to the next one, or starts Close after the
 * last. Close can restore interaction and then deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class InterfazDialogosScript : MonoBehaviour
{
    public GameObject fondo;
    public TextMesh texto;
    public float speed;
    
    [HideInInspector]
    public bool restoreInteraction, fadeIn, fadeOut;
    [HideInInspector]
    public string textId;
    [HideInInspector]
    public Color textColor;
    [HideInInspector]
    public string [,] descriptions;
    [HideInInspector]
    public ObjetoEscenarioScript objetoEscenarioScript;
    [HideInInspector]
	public string soundEvent;
	[HideInInspector]
	public bool abort;
	/// <summary>
	/// Static, so other code can tell after closing whether the last dialog was cut short by Escape
	/// or by the abort field.
	/// </summary>
	public static bool aborted;

    private int currentDesc, currentChar;
    private float t;
    private bool writing, opened, closing, fx;

    private void Awake()
    {
		// The text mesh uses the box's sorting layer at one order higher, so it draws above the
		// background.
		texto.GetComponent<MeshRenderer>().sortingLayerID = GetComponent<SpriteRenderer>().sortingLayerID;
		texto.GetComponent<MeshRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + 1;
		// fx survives re-enabling: if the last page was advanced with the fast input, the next
		// opening shows its first page complete.
		fx = true;
	}

    private void OnEnable()
    {
		aborted = false;
        currentDesc = 0;
        t = 0;
		if (fx)
		{
			currentChar = 0;
		}
		else
		{
			currentChar = descriptions[currentDesc,0].Length;
		}
        opened = false;
        writing = false;
		closing = false;
        texto.color = textColor;
        StartCoroutine("Open");
    }

    private void Update()
    {
		if (opened && !closing)
		{
			if (InputManager.Escape()||abort)
			{
				abort = false;
				aborted = true;
				StartCoroutine(Close(true));
			}
			else if (InputManager.NextDialog())
			{
				NextDesc(true);
			}
			else if (InputManager.NextDialogFast())
			{
				NextDesc(false);
			}
		}
		if (writing)
		{
			// A page counts as read only once it is fully shown; its reference is textId plus its
			// 1-based page number, added once each to the profile and to the global list.
			if (currentChar >= descriptions[currentDesc,0].Length)
			{
				writing = false;
				texto.text = descriptions[currentDesc,0];
				string textRef = "ref:" + textId + ":" + (currentDesc + 1);
				if (!Settings.GetCurrentProfile().textRefs.Contains(textRef))
				{
					Settings.GetCurrentProfile().textRefs.Add(textRef);
				}
				if (!Settings.textRefs.Contains(textRef))
				{
					Settings.textRefs.Add(textRef);
				}
			}
			else
			{
				// Rich-text tags are skipped whole, so an opening tag jumps forward by the length
				// of the 17-character pattern literal.
				if (descriptions[currentDesc,0].IndexOf("<color=#",currentChar)==currentChar)
				{
					currentChar += "<color=#......ff>".Length;
				}
				else if (descriptions[currentDesc,0].IndexOf("</color>",currentChar)==currentChar)
				{
					currentChar += "</color>".Length;
				}
				int length1 = Mathf.FloorToInt(currentChar);
				string aux = descriptions[currentDesc, 0].Substring(0, length1);
				// An unclosed colour tag gets a closing one: for "Hi <color=#ff0000ff>red</color>"
				// at index 3 the tag is skipped to 20, which gives "Hi <color=#ff0000ff></color>".
				if (aux.LastIndexOf("<color=#") > aux.LastIndexOf("</color>"))
				{
					aux += "</color>";
				}
				texto.text = aux;
			}
			// One character is added each time t reaches 1; t is reset rather than reduced, so at
			// most one character appears per frame.
			t += Time.deltaTime * speed;
			if (t >= 1)
			{
				currentChar++;
				t = 0;
			}
		}
    }

    private IEnumerator Open()
    {
        NavegacionScript.navigation = false;
        InterfacesCaminanteScript.interactionLock = true;
        Globals.punteroScript.SetPuntero("Puntero-espera");
        Globals.interfazIdentificacion.SetActive(false);
        yield return new WaitWhile(() => Globals.zoomScript.IsActive());
        GetComponent<PosicionamientoInventarioScript>().SetPosition();
        if (fadeIn)
        {
            GetComponent<FadeInScript>().enabled = true;
            fondo.GetComponent<FadeInScript>().enabled = true;
            Globals.interfazNotificaciones.ShowTextNotification("text:/OPCIONES_DIALOGOS", 90, 30);
            yield return new WaitForSeconds(0.6f);
        }
        else
        {
            GetComponent<FadeInScript>().SetInmediate();
            fondo.GetComponent<FadeInScript>().SetInmediate();
        }
        Globals.punteroScript.SetPuntero("Puntero");
        if (soundEvent!=null&&!soundEvent.Trim().Equals(""))
        {
            SoundManager.PlayOneShot(soundEvent);
        }
        // The prefix is stripped here, before writing starts, so the page references built in
        // Update use the bare id.
        textId = textId.Replace("text:/","");
		AddDialogToNotebook(textId, objetoEscenarioScript, textColor);
		writing = true;
        opened = true;
    }

    /// <summary>
    /// The parameter shadows the field: Escape always fades, while finishing the last page uses the
    /// fadeOut field.
    /// </summary>
    private IEnumerator Close(bool fadeOut)
    {
        writing = false;
		closing = true;
        Globals.punteroScript.SetPuntero("Puntero-espera");
        texto.text = "";
        if (fadeOut)
        {
            GetComponent<FadeOutScript>().enabled = true;
            fondo.GetComponent<FadeOutScript>().enabled = true;
            Globals.interfazNotificaciones.HideTextNotification("text:/OPCIONES_DIALOGOS");
            yield return new WaitForSeconds(0.6f);
        }
        if (restoreInteraction)
        {
            NavegacionScript.navigation = true;
            InterfacesCaminanteScript.interactionLock = false;
            if (objetoEscenarioScript != null)
            {
                objetoEscenarioScript.doing = false;
                objetoEscenarioScript.ready = true;
            }
        }
        opened = false;
        gameObject.SetActive(false);
    }

    private void NextDesc(bool fxOn)
    {
		fx = fxOn;
        if (writing)
        {
            // While typing, the first press only completes the page; Update then records it and
            // clears writing.
            currentChar = descriptions[currentDesc,0].Length;
        }
        else
        {
            if (currentDesc < descriptions.GetLength(0) - 1)
            {
                currentDesc++;
                t = 0;
				if (fx)
				{
					currentChar = 0;
				}
				else
				{
					currentChar = descriptions[currentDesc,0].Length;
				}
				if (soundEvent!=null&&!soundEvent.Trim().Equals(""))
				{
					SoundManager.PlayOneShot(soundEvent);
				}
				writing = true;
            }
            else
            {
                StartCoroutine(Close(fadeOut));
            }
        }
    }

	/// <summary>
	/// With no object, fixed placeholder names are stored. The dialog is added to the profile and
	/// to the global list if no equal entry exists there. Autosave is requested only when no global
	/// entry shares its textId, so the same text seen in another context adds an entry without
	/// autosaving.
	/// </summary>
	public static void AddDialogToNotebook(string textId, ObjetoEscenarioScript objetoEscenarioScript, Color color)
    {
        textId = textId.Replace("text:/", "");
        SerializableSettings.Text dialog = new SerializableSettings.Text
        {
			objectName = objetoEscenarioScript == null ? "dreamer" : objetoEscenarioScript.objScript.objectName,
			descId = objetoEscenarioScript == null ? "ESONNANY" : objetoEscenarioScript.objScript.escenarioTextoId,
			scenery = EscenariosScript.dictionary[Settings.scenery].textId,
            textId = textId,
			color = new SerializableSettings.Vector3(new Vector3(color.r, color.g, color.b))
        };
        if (!Settings.GetCurrentProfile().dialogs.Exists(x => x.Equals(dialog)))
        {
			Settings.GetCurrentProfile().dialogs.Add(dialog);
        }
		if (!Settings.dialogs.Exists(x => x.Equals(dialog)))
		{
			if (!Settings.dialogs.Exists(x => x.textId.Equals(textId)))
			{
				Settings.autosave = true;
			}
			Settings.dialogs.Add(dialog);
			LogroGrupoTextos.CheckAllDialogs();
		}
    }
}
