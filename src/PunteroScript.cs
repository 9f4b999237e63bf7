/*
 * Drives a custom mouse pointer: it hides the system cursor, moves this object to
 * Globals.GetMousePosition every frame, and lets other code pick one of three background objects
 * while optionally playing a named clip on this object's tk2dSpriteAnimator. Each SetPuntero*
 * method leaves at most one background active, and SetPunteroTransparente leaves none. SetVisible
 * only switches renderers, so the background chosen earlier is kept while the pointer is hidden.
 */
using UnityEngine;

public class PunteroScript : MonoBehaviour
{
    public GameObject fondoPuntero;
    public GameObject fondoPunteroExt;
    public GameObject fondoAccion;

    tk2dSpriteAnimator anim;

    private void Awake()
    {
        // Cached in Awake, which runs before Start, so the Set* methods can play clips even if
        // they are called before this object's Start.
        anim = GetComponent<tk2dSpriteAnimator>();
    }

	// Use this for initialization
	private void Start ()
    {
        // Only the operating-system cursor is hidden; this object draws the pointer in its place.
        Cursor.visible = false;
	}
	
	// Update is called once per frame
    private void Update()
    {
        // Runs every frame, so the sprite follows the pointer with no smoothing.
        transform.position = Globals.GetMousePosition();
    }

    /// <summary>
    /// The parameter shadows the field, hence this.anim below; passing null changes only the
    /// background and keeps the current clip.
    /// </summary>
    public void SetPuntero(string anim)
    {
        fondoPuntero.SetActive(true);
        fondoPunteroExt.SetActive(false);
        fondoAccion.SetActive(false);
        if (anim != null)
            this.anim.Play(anim);
    }

    public void SetPunteroExt(string anim)
    {
        fondoPuntero.SetActive(false);
        fondoPunteroExt.SetActive(true);
        fondoAccion.SetActive(false);
        if (anim != null)
            this.anim.Play(anim);
    }

    public void SetPunteroAccion(string anim)
    {
        fondoPuntero.SetActive(false);
        fondoPunteroExt.SetActive(false);
        fondoAccion.SetActive(true);
        if (anim != null)
            this.anim.Play(anim);
    }

    /// <summary>
    /// All three backgrounds are switched off, so only the animated sprite on this object stays
    /// visible.
    /// </summary>
    public void SetPunteroTransparente(string anim)
    {
        fondoPuntero.SetActive(false);
        fondoPunteroExt.SetActive(false);
        fondoAccion.SetActive(false);
        if (anim != null)
            this.anim.Play(anim);
    }

    /// <summary>
    /// Needs a MeshRenderer here and a SpriteRenderer on each background; active states are left as
    /// they are, so showing the pointer again restores the same background.
    /// </summary>
    public void SetVisible(bool visible)
    {
        GetComponent<MeshRenderer>().enabled = visible;
        fondoPuntero.GetComponent<SpriteRenderer>().enabled = visible;
        fondoPunteroExt.GetComponent<SpriteRenderer>().enabled = visible;
        fondoAccion.GetComponent<SpriteRenderer>().enabled = visible;
    }
}
