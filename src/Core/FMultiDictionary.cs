using System.Collections.Generic;

/// <summary>
/// A dictionary that holds a list of values for each key.
/// </summary>
public class FMultiDictionary<TKey, TValue> : Dictionary<TKey, List<TValue>>
{
}
