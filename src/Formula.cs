using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * Clase que representa una receta de forja.
 * */
public class Formula
{
    public string recipe;
    public string result;

    // Constructora por defecto
    public Formula(string recipe, string result) {

        this.recipe = recipe;
        this.result = result;
    }

    

    // Receta de forja
    public string Cook(List<string> ingredients)
    {
        // Each ingredient takes one of the recipe's, in any order; all of them must be taken.
        List<string> missing = new List<string>(recipe.Split('+'));
        foreach (string ingredient in ingredients)
        {
            if (!missing.Remove(ingredient))
            {
                return null;
            }
        }

        return missing.Count == 0 ? result : null;
    }
}
