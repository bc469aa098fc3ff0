/*
 * A float range set in the inspector that returns a random value between Min and Max.
 */
using UnityEngine;

[System.Serializable]
public class MinMaxRange
{
    public float Min;
    public float Max;

    public float GetRandomValue()
    {
        return Random.Range(Min, Max);
    }
}
