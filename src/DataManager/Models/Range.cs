/*
 * Serializable pair of float bounds; nothing enforces Min being at most Max.
 */
using System;
using CoinFootball.Core;

[Serializable]
public struct Range
{
    public float Min;
    public float Max;

    public Range(float min, float max)
    {
        this.Min = min;
        this.Max = max;
    }
}
