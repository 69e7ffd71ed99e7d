/*
 * Static extension helpers for arrays and List<T>: copying an untyped System.Array into a typed
 * array, searching, filling, shuffling, removing by predicate, and picking uniform or weighted
 * random elements. All randomness comes from UnityEngine.Random, so results follow its global
 * state and these calls must run where that API is usable. The List RemoveIf builds on the List
 * RemoveRange overload defined here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ArrayExtensions
{
    /// <summary>
    /// Unboxes each element with an explicit cast, so an element that is not a T throws
    /// InvalidCastException; a null array throws on reading Length.
    /// </summary>
    public static T[] Cast<T>(this System.Array values)
    {
        var result = new T[values.Length];
        for (int i = 0; i < values.Length; ++i)
        {
            result[i] = (T)values.GetValue(i);
        }
        return result;
    }

    /// <summary>
    /// A null element matches only a null search value, and a non-null element uses its own Equals.
    /// An empty array returns false.
    /// </summary>
    public static bool Contains<T>(this T[] values, T element)
    {
        foreach (T e in values)
        {
            if (e != null && e.Equals(element)) return true;
            else if (e != null) continue;
            if (e == null && element == null) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns default(T) for a null or empty array, so a default result can mean either an empty
    /// input or a stored default value.
    /// </summary>
    public static T GetRandom<T>(this T[] values)
    {
        if (values == null || values.Length == 0)
        {
            return default(T);
        }
        var index = UnityEngine.Random.Range(0, values.Length);
        return values[index];
    }

    public static void Set<T>(this T[] values, T value)
    {
        for (int i = 0; i < values.Length; ++i)
        {
            values[i] = value;
        }
    }

    /// <summary>
    /// Returns an index with probability proportional to its weight. Example: weights {1, 3} sum to
    /// 4; a roll of 2.5 minus 1 is 1.5, still not below 0, then minus 3 is -1.5, so index 1 is
    /// returned. A null or empty input returns 0.
    /// </summary>
    public static int GetWeightedRandom(this float[] values)
    {
        if (values == null || values.Length == 0)
        {
            return 0;
        }

        float valueSum = 0;
        for (int i = 0; i < values.Length; ++i)
        {
            valueSum += values[i];
        }

        float value = UnityEngine.Random.Range(0, valueSum);

        for (int i = 0; i < values.Length; ++i)
        {
            value -= values[i];
            if (value < 0)
            {
                return i;
            }
        }
        // Reached when the roll equals the full sum, because the float Range includes its upper
        // bound, or when all weights are zero; the last index is returned then.
        return values.Length - 1;
    }

    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            var temp = list[i];
            // The int Range excludes its upper bound, so index lies in [i, Count); each slot swaps
            // with itself or a later one, giving a Fisher-Yates shuffle.
            var index = UnityEngine.Random.Range(i, list.Count);
            list[i] = list[index];
            list[index] = temp;
        }
    }

    public static void RemoveRange<T>(this List<T> list, List<T> items)
    {
        // List.Remove drops only the first equal element per call, so each entry in items removes
        // at most one match.
        foreach (var i in items) list.Remove(i);
    }

    public static List<T> RemoveIf<T>(this List<T> list, System.Predicate<T> pred)
    {
        var removeList = new List<T>();
        // Matches are gathered first and removed afterwards, because changing the list during
        // foreach would throw.
        foreach (var i in list)
        {
            if (pred(i)) removeList.Add(i);
        }
        list.RemoveRange(removeList);
        return removeList;
    }

    public static T GetRandom<T>(this List<T> values)
    {
        if (values == null || values.Count == 0)
        {
            return default(T);
        }
        var index = UnityEngine.Random.Range(0, values.Count);
        return values[index];
    }

    public static T RemoveRandom<T>(this List<T> values)
    {
        if (values == null || values.Count == 0)
        {
            return default(T);
        }
        var index = UnityEngine.Random.Range(0, values.Count);
        var result = values[index];
        values.RemoveAt(index);
        return result;
    }

    public static void RemoveLast<T>(this List<T> values)
    {
        if(values.Count > 0)
        {
            values.RemoveAt(values.Count-1);
        }
    }

    /// <summary>
    /// Same weighted pick as the array overload above, reading from a List.
    /// </summary>
    public static int GetWeightedRandom(this List<float> values)
    {
        if (values == null || values.Count == 0)
        {
            return 0;
        }

        float valueSum = 0;
        for (int i = 0; i < values.Count; ++i)
        {
            valueSum += values[i];
        }

        float value = UnityEngine.Random.Range(0, valueSum);

        for (int i = 0; i < values.Count; ++i)
        {
            value -= values[i];
            if (value < 0)
            {
                return i;
            }
        }
        return values.Count - 1;
    }
}
