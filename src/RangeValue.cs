/*
 * Serializable min and max pairs that pick random values within their bounds.
 */
using System;
using UnityEngine;

[Serializable]
public struct RangeValueInt
{
    public int Min;
    public int Max;

    public RangeValueInt(int min, int max)
    {
        Min = min;
        Max = max;
    }

    public int GetRandomValue()
    {
        // The int Random.Range excludes its upper bound, so Max + 1 makes Max reachable: Min 2 and
        // Max 4 yield 2, 3 or 4.
        return UnityEngine.Random.Range(Min, Max + 1);
    }

    public bool HasNoRange()
    {
        return Min == Max;
    }
}

[Serializable]
public struct RangeValueFloat
{
    public float Min;
    public float Max;


    public RangeValueFloat(float min, float max)
    {
        Min = min;
        Max = max;
    }

    public float GetRandomValue(int decimalPoint = 2)
    {
        // The float Random.Range includes Max. The result is rounded, for example 1.23456 becomes
        // 1.23 with the default 2.
        return (float) Math.Round(UnityEngine.Random.Range(Min, Max), decimalPoint);
    }
}
