using System.Collections.Concurrent;
using System.Reflection;
using Selmelio.Core;

namespace Selmelio.Database.Collections;

public static class OfItemsExtensions
{
    private static ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>> OfItemsPropertiesCache { get; } = new();

    /// <summary>
    /// Returns only the public properties whose type is an OfItems collection, keyed by lower-cased
    /// name.
    /// </summary>
    public static Dictionary<string, PropertyInfo> OfItemsProperties(this Type type)
    {
        if (OfItemsPropertiesCache.TryGetValue(type, out var cachedProperties))
        {
            return cachedProperties;
        }

        // Double-checked under the lock so each type's dictionary is built once and every caller
        // gets the same instance.
        lock (OfItemsPropertiesLocker)
        {
            if (OfItemsPropertiesCache.TryGetValue(type, out cachedProperties))
            {
                return cachedProperties;
            }

            var dict = new Dictionary<string, PropertyInfo>();
            foreach (var pair in type.PublicProperties().Where(pair => typeof(OfItems).IsAssignableFrom(pair.Value.PropertyType)))
            {
                dict[pair.Key] = pair.Value;
            }

            OfItemsPropertiesCache.TryAdd(type, dict);
            return dict;
        }
    }

    private static object OfItemsPropertiesLocker = new();

    /// <summary>
    /// Places a provided item at a specified position within a list.
    /// </summary>
    /// <typeparam name="T">The type of elements in the list.</typeparam>
    /// <param name="list">The input list of type <see cref="List{T}"/>.</param>
    /// <param name="item">The item to be positioned in the list.</param>
    /// <param name="before">The item after which the provided item should be placed. If set to <see langword="null"/> or not found in the list, the item will instead be moved to the very front of the list.</param>
    /// <returns>The same <see cref="List{T}"/> with the item positioned according to the specified parameters.</returns>
    public static List<T> SetListOrder<T>(this List<T> list, T item, T? before) where T : class
    {
        // A "before" that is not in the list is treated as null, so the item goes to the front.
        if (before != null && !list.Contains(before))
        {
            before = null;
        }

        if (before == null)
        {
            // Removing first keeps the item from appearing twice and makes IndexOf(before) refer
            // to the list without it. Example: [a,b,c], move a after c gives [b,c,a].
            list.Remove(item);
            list.Insert(0, item);
        }
        else
        {
            list.Remove(item);
            var beforeIndex = list.IndexOf(before) + 1;
            // When before is last, its index plus one equals Count, so the item is appended.
            if (beforeIndex < list.Count)
            {
                list.Insert(beforeIndex, item);
            }
            else
            {
                list.Add(item);
            }
        }

        return list;
    }

    /// <summary>
    /// Sets the order of items in an array based on the specified item and its desired position.
    /// </summary>
    /// <typeparam name="T">The type of items in the array. Must be a reference type.</typeparam>
    /// <param name="items">The array of items to be reordered.</param>
    /// <param name="item">The item to be repositioned within the array.</param>
    /// <param name="before">
    /// The item after which the specified <paramref name="item"/> should be placed. 
    /// If <paramref name="before"/> is not found in the array or is <c>null</c>, the <paramref name="item"/> will 
    /// be placed at the beginning of the array.
    /// </param>
    /// <returns>
    /// An array of items with the specified <paramref name="item"/> reordered to the specified position.
    /// </returns>
    public static T[] SetListOrder<T>(this T[] items, T item, T? before) where T : class
    {
        // Works on a copy; the input array is never modified and a new array is returned.
        var list = items.ToList();
        if (before != null && !list.Contains(before))
        {
            before = null;
        }

        if (before == null)
        {
            list.Remove(item);
            list.Insert(0, item);
        }
        else
        {
            list.Remove(item);
            var beforeIndex = list.IndexOf(before) + 1;
            if (beforeIndex < list.Count)
            {
                list.Insert(beforeIndex, item);
            }
            else
            {
                list.Add(item);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// The entries of the string dictionaries a model declares, merged into its columns; the
    /// CustomFields and CustomData of OfItemModel keep their own handling.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> GetMergedProperties<T>(this OfItemModel<T> model) where T : OfItem
    {
        return model.GetType().PublicProperties().Values
            .Where(p => p.DeclaringType != typeof(OfItemModel<T>) && typeof(IDictionary<string, string>).IsAssignableFrom(p.PropertyType))
            .SelectMany(p => (IDictionary<string, string>)p.GetValue(model) ?? new Dictionary<string, string>());
    }
}
