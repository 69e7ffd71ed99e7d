using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Extension methods for any IDictionary<string, object> dictionary that return data in a typed format
/// </summary>
public static class TypedDictionaryHelper
{
    /// <summary>
    /// Tries to get a reference type value from this dictionary, does not attempt to convert and just declares it complete with a bool
    /// </summary>
	public static bool TryGetReferenceValue<V>(this IDictionary<string, object> dict, string key, out V value) where V : class
    {
        object obj = null;
        if (dict.TryGetValue(key, out obj) && obj is V)
        {
            value = obj as V;
            return true;
        }
        else
        {
            value = null;
            return false;
        }
    }
}
