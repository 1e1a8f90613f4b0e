/*
 * A weight, plus a stored chance and accumulated chance, for weighted random picks.
 */
using UnityEngine;

public interface IRandWeighted
{
    float GetRandWeight();
    float GetRandAccumChance();
    void SetRandChance(float accumChance, float chance);
}
