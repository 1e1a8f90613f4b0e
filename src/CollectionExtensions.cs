using System.Collections;
using System.Collections.Generic;

public static class CollectionExtensions
{
    /// <summary>
    /// Same as SelectList() but you give a reference to a list so it does not need to allocate a new list.
    /// </summary>
    public static void SelectNonAlloc<K, T, R>(this Dictionary<K, T> dictionary, ref List<R> resultList, System.Func<KeyValuePair<K, T>, R> comparison)
    {
        // resultList must not be null. It is cleared, then filled in dictionary enumeration order.
        resultList.Clear();
        foreach (var pair in dictionary)
        {
            resultList.Add(comparison.Invoke(pair));
        }
    }

    /// <summary>
    /// Same as All() but without LINQ allocation of iterators
    /// </summary>
    public static bool AllNonAlloc<T>(this IList<T> collection, System.Func<T, bool> predicate)
    {
        // An empty collection returns true. The loop stops at the first failing element.
        bool all = true;
        for (int i = 0; i < collection.Count; i++)
        {
            if (!predicate(collection[i]))
            {
                all = false;
                break;
            }
        }
        return all;
    }

    /// <summary>
    /// Does the collection contain at least one element.
    /// </summary>
    public static bool AnyNonAlloc(this ICollection collection)
    {
        // Reads the non-generic Count, with no enumeration.
        return collection.Count > 0;
    }

    /// <summary>
    /// Same as Any() but without LINQ allocation of iterators.
    /// </summary>
    public static bool AnyNonAlloc<T>(this IList<T> collection, System.Func<T, bool> predicate)
    {
        // An empty collection returns false. The loop stops at the first match.
        for (int i = 0; i < collection.Count; i++)
        {
            if (predicate(collection[i]))
            {
                return true;
            }
        }
        return false;
    }
}
