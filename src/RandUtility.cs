using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The weighted pick needs CalcWeights to run first, so each element holds its cumulative chance.
/// </summary>
public static class RandUtility {
    /// <summary>
    /// Gets a random element based on their interval and chance. If elements are not sorted (i.e. less than 0.0-1.0, 1.0-1.3, 1.3-2.0), it will not work.
    /// </summary>
    /// <param name="chance">Interval [0,1]</param>
    public static bool GetRandWeighted<T>(this List<T> elements, ref T result, float chance) where T : IRandWeighted {
        // Out-of-range input is clamped, not rejected. Example: 1.2 becomes 1, which selects the
        // last element.
        if (chance < 0f || chance > 1f) {
            Debug.LogWarning("Chance was not in interval [0,1]: " + chance);
            chance = Mathf.Clamp01(chance);
        }
        
        for (var i = 0; i < elements.Count; i++) {
            // Picks the first element whose cumulative chance is at least the roll, so the list
            // order must match the order CalcWeights used.
            if (chance <= elements[i].GetRandAccumChance()) {
                result = elements[i];
                return true;
            }
        }

        Debug.LogWarning("Could not select an element with chance: " + chance + ". Are the weights calculated?");
        return false;
    }

    public static bool GetRandWeightedWhere<T>(this List<T> elements, ref T result, float chance, System.Predicate<T> predicate) where T : IRandWeighted {
        // The filtered list gets its own weights for the pick, then the full list gets its own back.
        var toCheck = elements.FindAll(predicate);

        if (toCheck.Count == 0) { 
            Debug.LogWarning("Filtering removed all elements. Intended?");
            return false;
        }
            
        toCheck.CalcWeights();
        bool found = GetRandWeighted(toCheck, ref result, chance);
        elements.CalcWeights();
        return found;
    }

    /// <summary>
    /// Calculates the RandChance Intervall of all the weighted elements with the weights.
    /// t_n = \sum_{k=0}^n w_i \sum_{k=0}^N w_k
    /// </summary>
    public static void CalcWeights<T>(this List<T> weightedElements) where T : IRandWeighted {
        // Example: weights 1, 1, 2 give a total of 4 and cumulative ends of 0.25, 0.5 and 1.0.
        if (weightedElements == null) {
            Debug.LogWarning("List was null! Intended?");
            return;
        }
        
        float totalWeight = 0f;
        for (var i = 0; i < weightedElements.Count; i++) {
            if (weightedElements[i] == null) {
                Debug.Log("Element was null! Check the list.");
                continue;
            }
            
            float weight = weightedElements[i].GetRandWeight();
            if (weight < 0) {
                Debug.LogWarning("RandWeight shouldn't be negative!");
            }
            totalWeight += weight;
        }

        float curStart = 0f;
        for (var i = 0; i < weightedElements.Count; i++) {
            if (weightedElements[i] == null) continue;
            // A total weight of zero divides by zero and stores NaN or infinity, so no roll can
            // match.
            float weight = weightedElements[i].GetRandWeight() / totalWeight;
            float curEnd = weight + curStart;

            weightedElements[i].SetRandChance(curEnd, weight);

            curStart = curEnd;
        }
    }
}
