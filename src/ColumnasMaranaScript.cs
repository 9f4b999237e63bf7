/*
 * Handles looking at the column. The first look, while the status is INICIO, shows a spirit that
 * speaks a fixed dialogue and fades away before the usual observation text appears; later looks
 * show that text directly.
 */
using System.Collections;
using UnityEngine;

public class ColumnasMaranaScript : MonoBehaviour, IObjetoDinamico
{
    public GameObject sonadorNino;
    public Transform posicionSonadorNino;

    public ObjetoObservarTextoScript observar;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey("ColumnaMarana"))
        {
            Settings.sceneryObjects.Add("ColumnaMarana", new ObjetoEstado("INICIO", true));
        }
    }

    public void Reset()
    {
        RegisterStatus();
    }

    public void Observar()
    {
        if ("INICIO".Equals(Settings.sceneryObjects["ColumnaMarana"].Status))
        {
            // The status changes before the coroutine starts, so another look during the scene
            // goes straight to the text.
            Settings.sceneryObjects["ColumnaMarana"].SetStatus("INICIADO", true);

            StartCoroutine(DialogoInicial());
        }
        else
        {
            observar.Execute();
        }
    }

    IEnumerator DialogoInicial()
    {
        // Turns the walker toward the spirit's spot: to the right when that spot has a greater x.
        if (posicionSonadorNino.position.x - Globals.caminante.transform.position.x > 0f)
        {
            Globals.SetIdleRight();
        }
        else
        {
            Globals.SetIdleLeft();
        }

        yield return new WaitForSeconds(0.3f);

        // The spirit's original position is saved and restored once it is hidden again.
        Vector3 auxPos = sonadorNino.transform.position;
        sonadorNino.transform.position = posicionSonadorNino.position;
        sonadorNino.SetActive(true);
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", posicionSonadorNino.position, posicionSonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
        sonadorNino.GetComponent<FadeInScript>().enabled = true;

        PersonajeScript auxChar = sonadorNino.GetComponent<PersonajeScript>();
        Settings.characters["SonadorNino"].textId = "text:/DSONNMAR4";
        auxChar.Execute();

        // Waits until the dialogue interface closes, then fades the spirit out and waits 1.1 s
        // before hiding it.
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf == true);

        sonadorNino.GetComponent<FadeOutScript>().enabled = true;

        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", posicionSonadorNino.position, posicionSonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);

        yield return new WaitForSeconds(1.1f);

        sonadorNino.SetActive(false);
        sonadorNino.transform.position = auxPos;

        observar.Execute();
    }
}
