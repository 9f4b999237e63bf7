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
        // Only membership is checked, not count or order. An empty list returns result, and
        // Contains on a string also matches substrings.
        foreach (string ingredient in ingredients)
        {
            if (!recipe.Contains(ingredient))
            {
                return null;
            }
        }

        return result;
    }
}
