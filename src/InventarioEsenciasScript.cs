/*
 * Drives the essence-forging panel: it shows the player's essences a page at a time, fills
 * recipient slots with the chosen essences, and lists heard and learned formulas in two 40-slot
 * grids. Awake builds both grids once from template objects. OnEnable fills the titles, essences
 * and grids, then starts their fade-ins. FadeOut starts the matching fade-outs. The chosen
 * essences live in the formula list: Refresh mirrors it into the recipients and shows the confirm
 * button once every recipient is filled. Forge then matches it against Globals.formulas and either
 * hands the result to the walker's ForgeObject coroutine or plays the error sequence and resets
 * the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InventarioEsenciasScript : MonoBehaviour
{
	/// <summary>
	/// Pool of on-screen essence objects; its Length is the page size used by Refresh and
	/// ForgeError to page through Settings.essences.
	/// </summary>
	public GameObject[] essences;
	/// <summary>
	/// Recipient slots; the formula counts as complete when formula.Count equals this Length.
	/// </summary>
	public GameObject[] recipient;
	public GameObject upButton;
	public GameObject downButton;
	public GameObject confirmButton;
	public SpriteRenderer mask;
	public Transform slotsLeft;
	public Transform slotsRight;
	public GameObject iconoEscuchada;
	public GameObject botonEscuchada;
	public GameObject iconoAprendida;
	public GameObject botonAprendida;

	/// <summary>
	/// Essence keys chosen so far, in order; entry i is drawn in recipient[i] and the whole list is
	/// what Forge passes to Formula.Cook.
	/// </summary>
	[HideInInspector] public List<string> formula;
	/// <summary>
	/// Read and reset only by Refresh, which starts CancelFormula when it is set and the formula is
	/// not full.
	/// </summary>
	[HideInInspector] public bool cancel;
	[HideInInspector] public List<FormulaEscuchadaSlot> formulasEscuchadas;
	[HideInInspector] public List<FormulaAprendidaSlot> formulasAprendidas;
	[HideInInspector] public int selectedIndex;
	[HideInInspector] public int paginaEscuchadas;
	[HideInInspector] public int paginaAprendidas;

	private tk2dSpriteAnimator anim;
	private Texture2D maskTexture;
	/// <summary>
	/// Sorted copy of the essence keys, so index k in Refresh maps to the same essence on every
	/// call; rebuilt by Clear whenever entries are removed.
	/// </summary>
	private List<string> keys;
	private Vector3 auxPos;
	private TextMesh tituloEscuchadas;
	private TextMesh tituloAprendidas;

	void Awake()
	{
		anim = GetComponent<tk2dSpriteAnimator>();
		// Read pixel by pixel in IsMouseOverMask, which Unity only allows on a readable texture.
		maskTexture = mask.sprite.texture;
		tituloEscuchadas = slotsLeft.GetComponentInChildren<TextMesh>();
		tituloAprendidas = slotsRight.GetComponentInChildren<TextMesh>();
		// The title text takes the sorting layer and order of the button template, so it draws in
		// the same layer as the slot buttons.
		tituloEscuchadas.GetComponent<MeshRenderer>().sortingLayerID = botonEscuchada.GetComponent<SpriteRenderer>().sortingLayerID;
		tituloEscuchadas.GetComponent<MeshRenderer>().sortingOrder = botonEscuchada.GetComponent<SpriteRenderer>().sortingOrder;
		tituloAprendidas.GetComponent<MeshRenderer>().sortingLayerID = botonAprendida.GetComponent<SpriteRenderer>().sortingLayerID;
		tituloAprendidas.GetComponent<MeshRenderer>().sortingOrder = botonAprendida.GetComponent<SpriteRenderer>().sortingOrder;

		paginaEscuchadas = 0;
		paginaAprendidas = 0;

		// Fórmulas escuchadas
		formulasEscuchadas = new List<FormulaEscuchadaSlot>();
		auxPos = Vector3.zero;
		// i counts the 40 slots and j counts grid cells, 7 per row. At j == 17 and j == 24, x
		// advances twice and j skips one, leaving the fourth cell of rows 3 and 4 empty. Trace: j
		// 15, 16 and 17 fill columns 1 to 3, j jumps to 19 in column 5, and j 21 wraps the row. So
		// 40 slots plus 2 gaps fill 6 rows of 7.
		for (int i = 1, j = 1; i <= 40; i++, j++)
		{
			GameObject boton = Instantiate(botonEscuchada, slotsLeft.transform.position + auxPos, Quaternion.identity);
			boton.transform.SetParent(slotsLeft.transform);
			boton.SetActive(true);
			GameObject icono = Instantiate(iconoEscuchada, slotsLeft.transform.position + auxPos, Quaternion.identity);
			icono.transform.SetParent(slotsLeft.transform);
			icono.SetActive(true);
			boton.GetComponent<FormulaEscuchadaSlot>().index = i;
			boton.GetComponent<FormulaEscuchadaSlot>().icon = icono.GetComponent<tk2dSprite>();
			formulasEscuchadas.Add(boton.GetComponent<FormulaEscuchadaSlot>());

			auxPos.x += 0.13f;
			if (j == 17 || j == 24) // Cuidado especial con las columnas tachadas
			{
				auxPos.x += 0.13f;
				j++;
			}
			else if (j % 7 == 0) // Cambio de línea
			{
				auxPos.x = 0f;
				auxPos.y -= 0.17f;
			}
		}

		// Fórmulas aprendidas
		formulasAprendidas = new List<FormulaAprendidaSlot>();
		auxPos = Vector3.zero;
		// Same layout as the heard grid; these slots get no index assigned.
		for (int i = 1, j = 1; i <= 40; i++, j++)
		{
			GameObject boton = Instantiate(botonAprendida, slotsRight.transform.position + auxPos, Quaternion.identity);
			boton.transform.SetParent(slotsRight.transform);
			boton.SetActive(true);
			GameObject icono = Instantiate(iconoAprendida, slotsRight.transform.position + auxPos, Quaternion.identity);
			icono.transform.SetParent(slotsRight.transform);
			icono.SetActive(true);
			boton.GetComponent<FormulaAprendidaSlot>().icon = icono.GetComponent<tk2dSprite>();
			formulasAprendidas.Add(boton.GetComponent<FormulaAprendidaSlot>());

			auxPos.x += 0.13f;
			if (j == 17 || j == 24) // Cuidado especial con las columnas tachadas
			{
				auxPos.x += 0.13f;
				j++;
			}
			else if (j % 7 == 0) // Cambio de línea
			{
				auxPos.x = 0f;
				auxPos.y -= 0.17f;
			}
		}
	}

	void OnEnable()
	{
		tituloEscuchadas.text = Globals.GetTexts("text:/FORJA_FORMULAS_ESCUCHADAS")[0, 0];
		tituloAprendidas.text = Globals.GetTexts("text:/FORJA_FORMULAS_APRENDIDAS")[0, 0];
		// Clear rebuilds this list right after, once zero-count essences are gone.
		keys = new List<string>(Settings.essences.Keys);
		keys.Sort();
		Clear();
		Refresh(true);

		// Slot i shows the key at i + 40 * paginaEscuchadas, in the dictionary's enumeration
		// order; for example, page 1, slot 3 shows key 43. Slots past the end are blanked.
		List<string> formKeys = new List<string>(Settings.formulas.Keys);
		for (int i = 0; i < 40; i++)
		{
			if (i + 40 * paginaEscuchadas < formKeys.Count)
			{
				formulasEscuchadas[i].formula = Globals.forjables[formKeys[i + 40 * paginaEscuchadas]];
				// The stored value must split into at least four '#' parts: [0] object name, [1]
				// fallback sprite key, [2] text id, [3] scenery id.
				string[] values = Settings.formulas[formKeys[i + 40 * paginaEscuchadas]].Split('#');
				formulasEscuchadas[i].objectName = values[0];
				formulasEscuchadas[i].textId = values[2];
				formulasEscuchadas[i].sceneryId = values[3];
				if (ObjetosScript.dictionary.ContainsKey(values[0])) // Preguntamos por el objeto en primer lugar
				{
					formulasEscuchadas[i].icon.SetSprite(ObjetosScript.dictionary[values[0]].spriteInventario);
				}
				else if (ObjetosScript.dictionary.ContainsKey(values[1])) // Fórmula de pócima, aún no forjada
				{
					formulasEscuchadas[i].icon.SetSprite(ObjetosScript.dictionary[values[1]].spriteInventario);
				}
				else // Se ha llegado a esta fórmula por alguna incoherencia, objetos especiales...
				{
					formulasEscuchadas[i].icon.SetSprite("F_" + values[1]);
				}
			}
			else
			{
				formulasEscuchadas[i].formula = null;
				formulasEscuchadas[i].objectName = null;
				formulasEscuchadas[i].textId = null;
				formulasEscuchadas[i].sceneryId = null;
				formulasEscuchadas[i].icon.SetSprite("transparent");
			}
			formulasEscuchadas[i].GetComponent<FadeInScript>().enabled = true;
			formulasEscuchadas[i].icon.GetComponent<FadeInScript>().enabled = true;
		}

		// Sorts the list stored in Settings in place, so the learned grid is ordered
		// alphabetically.
		Settings.forgedObjects.Sort();
		for (int i = 0; i < 40; i++)
		{
			if (i + 40 * paginaAprendidas < Settings.forgedObjects.Count)
			{
				formulasAprendidas[i].objectName = Settings.forgedObjects[i + 40 * paginaAprendidas];
				// Each forged object name must be a key of ObjetosScript.dictionary, or the
				// indexer throws KeyNotFoundException.
				formulasAprendidas[i].icon.SetSprite(ObjetosScript.dictionary[formulasAprendidas[i].objectName].spriteInventario);
			}
			else
			{
				formulasAprendidas[i].objectName = null;
				formulasAprendidas[i].icon.SetSprite("transparent");
			}
			formulasAprendidas[i].GetComponent<FadeInScript>().enabled = true;
			formulasAprendidas[i].icon.GetComponent<FadeInScript>().enabled = true;
		}

		tituloEscuchadas.GetComponent<FadeInTextScript>().enabled = true;
		tituloAprendidas.GetComponent<FadeInTextScript>().enabled = true;
	}

	public void Clear()
	{
		// Keys are gathered first and removed afterwards, because removing from a Dictionary while
		// enumerating it throws InvalidOperationException.
		List<string> remove = new List<string>();
		foreach (KeyValuePair<string, int> pair in Settings.essences)
		{
			if (pair.Value == 0)
			{
				remove.Add(pair.Key);
			}
		}
		foreach (string item in remove)
		{
			Settings.essences.Remove(item);
		}
		keys = new List<string>(Settings.essences.Keys);
		keys.Sort();
		// Empties the chosen formula without returning its essences; Restore is the call that adds
		// them back.
		formula = new List<string>();
	}

	public void Refresh(bool checkformula = true)
	{
		for (int i = 0; i < essences.Length; i++)
		{
			// k is the global essence index for pool slot i. With 6 essence objects on page 2,
			// slot 1 maps to k = 13 and is shown only if at least 14 essences exist.
			int k = i + Globals.essencePage * essences.Length;
			if (k < Settings.essences.Count)
			{
				// These two keys show "+" instead of a count.
				if (!keys[k].Equals("Renovacion") && !keys[k].Equals("Renovacion_Rota"))
				{
					essences[i].GetComponent<EsenciaScript>().cantidad.GetComponent<tk2dTextMesh>().text = Settings.essences[keys[k]].ToString();
				}
				else
				{
					essences[i].GetComponent<EsenciaScript>().cantidad.GetComponent<tk2dTextMesh>().text = "+";
				}
				// Playing the clip and stopping it at once leaves the sprite showing that essence
				// without animating it.
				essences[i].GetComponent<tk2dSpriteAnimator>().Play(keys[k]);
				essences[i].GetComponent<tk2dSpriteAnimator>().Stop();
				essences[i].GetComponent<EsenciaScript>().enabled = true;
				essences[i].GetComponent<MeshRenderer>().enabled = true;
				essences[i].GetComponent<EsenciaScript>().cantidad.GetComponent<MeshRenderer>().enabled = true;
			}
			else
			{
				essences[i].GetComponent<EsenciaScript>().enabled = false;
				essences[i].GetComponent<MeshRenderer>().enabled = false;
				essences[i].GetComponent<EsenciaScript>().cantidad.GetComponent<MeshRenderer>().enabled = false;
			}
		}
		for (int i = 0; i < recipient.Length; i++)
		{
			// Color is reset to white on every slot, filled or not.
			recipient[i].GetComponent<tk2dSprite>().color = Color.white;
			if (i < formula.Count)
			{
				recipient[i].GetComponent<tk2dSpriteAnimator>().Play(formula[i]);
				recipient[i].GetComponent<tk2dSpriteAnimator>().Stop();
				recipient[i].GetComponent<tk2dSpriteAnimator>().SetFrame(0);
				recipient[i].GetComponent<IngredienteScript>().enabled = true;
				recipient[i].GetComponent<MeshRenderer>().enabled = true;
			}
			else
			{
				recipient[i].GetComponent<IngredienteScript>().enabled = false;
				recipient[i].GetComponent<MeshRenderer>().enabled = false;
			}
		}
		if (checkformula)
		{
			// A full formula hides both page arrows and offers confirmation. When the formula is
			// not full, the cancel flag is consumed here exactly once.
			if (formula.Count == recipient.Length)
			{
				upButton.SetActive(false);
				downButton.SetActive(false);
				confirmButton.SetActive(true);
				
				GetComponent<tk2dSpriteAnimator>().Play("InventarioEsencias/Confirmar");
			}
			else if (cancel)
			{
				cancel = false;
				StartCoroutine(CancelFormula());
			}
		}
	}

	/// <summary>
	/// Picks each filled slot's icon the same way as OnEnable.
	/// </summary>
	public void RefreshFormulasEscuchadas()
	{
		List<string> formKeys = new List<string>(Settings.formulas.Keys);
		for (int i = 0; i < 40; i++)
		{
			if (i + 40 * paginaEscuchadas < formKeys.Count)
			{
				formulasEscuchadas[i].formula = Globals.forjables[formKeys[i + 40 * paginaEscuchadas]];
				string[] values = Settings.formulas[formKeys[i + 40 * paginaEscuchadas]].Split('#');
				formulasEscuchadas[i].objectName = values[0];
				formulasEscuchadas[i].textId = values[2];
				formulasEscuchadas[i].sceneryId = values[3];
				if (ObjetosScript.dictionary.ContainsKey(values[0]))
				{
					formulasEscuchadas[i].icon.SetSprite(ObjetosScript.dictionary[values[0]].spriteInventario);
				}
				else if (ObjetosScript.dictionary.ContainsKey(values[1]))
				{
					formulasEscuchadas[i].icon.SetSprite(ObjetosScript.dictionary[values[1]].spriteInventario);
				}
				else
				{
					formulasEscuchadas[i].icon.SetSprite("F_" + values[1]);
				}
			}
			else
			{
				formulasEscuchadas[i].formula = null;
				formulasEscuchadas[i].objectName = null;
				formulasEscuchadas[i].textId = null;
				formulasEscuchadas[i].sceneryId = null;
				formulasEscuchadas[i].icon.SetSprite("transparent");
			}
		}
	}

	public void RefreshFormulasAprendidas()
	{
		for (int i = 0; i < 40; i++)
		{
			if (i + 40 * paginaAprendidas < Settings.forgedObjects.Count)
			{
				formulasAprendidas[i].objectName = Settings.forgedObjects[i + 40 * paginaAprendidas];
				formulasAprendidas[i].icon.SetSprite(ObjetosScript.dictionary[formulasAprendidas[i].objectName].spriteInventario);
			}
			else
			{
				formulasAprendidas[i].objectName = null;
				formulasAprendidas[i].icon.SetSprite("transparent");
			}
		}
	}

	public void FadeOut()
	{
		for (int i = 0; i < essences.Length; i++)
		{
			essences[i].GetComponent<FadeOutScript>().enabled = true;
			essences[i].GetComponentInChildren<FadeOutTextScript>().enabled = true;
		}
		for (int i = 0; i < recipient.Length; i++)
		{
			recipient[i].GetComponent<IngredienteScript>().back.SetActive(false);
			recipient[i].GetComponent<FadeOutScript>().enabled = true;
		}
		Globals.essencePage = 0;
		foreach (FormulaEscuchadaSlot form in formulasEscuchadas)
		{
			form.GetComponent<FadeOutScript>().enabled = true;
			form.icon.GetComponent<FadeOutScript>().enabled = true;
		}

		foreach (FormulaAprendidaSlot form in formulasAprendidas)
		{
			form.GetComponent<FadeOutScript>().enabled = true;
			form.icon.GetComponent<FadeOutScript>().enabled = true;
		}

		tituloEscuchadas.GetComponent<FadeOutTextScript>().enabled = true;
		tituloAprendidas.GetComponent<FadeOutTextScript>().enabled = true;
	}

	public void Restore()
	{
		// Returns one unit per entry, so duplicates count separately: ["A","A","B"] adds 2 of A
		// and 1 of B.
		foreach (string key in formula)
		{
			Settings.AddEssence(key, 1);
		}
	}

	public void Forge()
	{
		// Interaction stays locked until ForgeError finishes on the error path.
		InterfacesCaminanteScript.interactionLock = true;
		Globals.punteroScript.SetPuntero("Puntero-espera");
		string result = null;
		// Formulas are tried in list order, and the first non-null Cook result wins.
		foreach (Formula form in Globals.formulas)
		{
			result = form.Cook(formula);
			if (result != null)
			{
				break;
			}
		}
		if (result != null)
		{
			ForgeSuccess(result);
		}
		else
		{
			StartCoroutine(ForgeError());
		}
	}

	public bool IsMouseOverMask()
	{
		// The mouse offset from the mask's bottom-left corner, times 100 and truncated, is used as
		// the texel coordinate. A mouse 0.25 right of bounds.min.x gives x = 25. A hit counts only
		// on an exactly white texel.
		int x = (int)((Globals.GetMousePosition().x - mask.bounds.min.x) * 100);
		int y = (int)((Globals.GetMousePosition().y - mask.bounds.min.y) * 100);
		return maskTexture.GetPixel(x, y) == Color.white;
	}

	private void ForgeSuccess(string name)
	{
		// Clear runs before ForgeObject starts, so the formula is already empty while the object
		// is forged.
		Clear();
		StartCoroutine(Globals.caminante.GetComponent<InterfacesCaminanteScript>().ForgeObject(name));
	}

	private IEnumerator ForgeError()
	{
		confirmButton.SetActive(false);
		SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioEsencias/InventarioEsenciasForjarError", true);
		anim.Play("InventarioEsencias/ForjaError");
		yield return new WaitForSeconds(0.8f);
		for (int i = 0; i < recipient.Length; i++)
		{
			recipient[i].GetComponent<FadeOutScript>().enabled = true;
		}
		yield return new WaitForSeconds(1.3f);
		Clear();
		// If clearing left the current page empty, the page steps back one. With 6 per page on
		// page 2 and 12 essences left, 12 <= 12, so the page becomes 1.
		if (Globals.essencePage > 0 && Settings.essences.Count <= Globals.essencePage * essences.Length)
		{
			Globals.essencePage--;
		}
		// The formula is now empty, so Refresh does not show the confirm button again.
		Refresh();
		upButton.SetActive(true);
		downButton.SetActive(true);
		Settings.autosave = true;
		InterfacesCaminanteScript.interactionLock = false;
		Globals.punteroScript.SetPuntero("Puntero");
	}

	private IEnumerator CancelFormula()
	{
		confirmButton.SetActive(false);

		anim.Play("InventarioEsencias/ConfirmarNo");
		yield return new WaitForSeconds(0.4f);

		// Resumes the opening clip at frame 23 instead of replaying it from the start.
		anim.PlayFromFrame("InventarioEsencias/Abrir", 23);
		upButton.SetActive(true);
		downButton.SetActive(true);
	}
}
