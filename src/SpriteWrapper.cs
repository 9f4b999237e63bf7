/*
 * Puts a Unity SpriteRenderer or a tk2d sprite behind one colour getter and setter. It also
 * records flags that the transitions read: whether the object has a SpriteMask, a night-lighting
 * script or InstantTransition.
 */
using UnityEngine;

public class SpriteWrapper
{
    [HideInInspector] public GameObject gameObject;
    [HideInInspector] public SpriteMask spriteMask;
    [HideInInspector] public bool iluminacionNoche;
    [HideInInspector] public bool instantTransition;

    private readonly SpriteRenderer unitySprite;
    private readonly tk2dBaseSprite tk2dSprite;

    public SpriteWrapper(GameObject obj)
    {
        unitySprite = obj.GetComponent<SpriteRenderer>();
        tk2dSprite  = obj.GetComponent<tk2dBaseSprite>();
        spriteMask  = obj.GetComponent<SpriteMask>();
        // True if either of the two night-lighting components is present.
        iluminacionNoche = obj.GetComponent<IluminacionNocheScript>() != null || obj.GetComponent<IluminacionNocheRuidoScript>() != null;
        instantTransition = obj.GetComponent<InstantTransition>() != null;
        // gameObject stays null for objects with no sprite, so callers must check IsSprite before
        // using it.
        if (IsSprite())
            gameObject = obj;
	}
	
    public Color GetColor()
    {
        // When both components exist, tk2d wins; when neither exists, unitySprite is null and this
        // throws, so call it only on sprites.
        if (tk2dSprite != null)
            return tk2dSprite.color;
        else
            return unitySprite.color;
    }

    public void SetColor(Color color)
    {
        if (tk2dSprite != null)
            tk2dSprite.color = color;
        else
            unitySprite.color = color;
    }

    public bool IsSprite()
    {
        return unitySprite != null || tk2dSprite != null;
    }

    public string GetName()
    {

        // Needs a parent: on a root object, transform.parent is null and this throws.
        return gameObject.transform.parent.name + "\n" + gameObject.name;
    }
}
