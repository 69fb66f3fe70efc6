using System.Collections.Concurrent;
using System.Reflection;

namespace Selmelio.Core;

public static class TypeExtensions
{
    public static ConcurrentDictionary<Type, ConcurrentDictionary<string, PropertyInfo>> TypePublicProperties { get; } = new();

    /// <summary>
    /// Results are cached per type, so later calls return the same dictionary instance; keys are
    /// lower-cased property names, so lookups are case-insensitive only if callers lower-case too.
    /// </summary>
    public static ConcurrentDictionary<string, PropertyInfo> PublicProperties(this Type type)
    {
        if (TypePublicProperties.TryGetValue(type, out var cachedProperties))
        {
            return cachedProperties;
        }

        var dict = new ConcurrentDictionary<string, PropertyInfo>();

        // Interface results are built fresh on every call and never stored in
        // TypePublicProperties.
        if (type.IsInterface)
        {
            foreach (var p in type.PropertiesFromInterface())
            {
                // TryAdd keeps the first property seen when two names differ only by case.
                dict.TryAdd(p.Name.ToLowerInvariant(), p);
            }

            return dict;
        }

        // FlattenHierarchy has no effect on instance members; inherited public instance properties
        // are returned by GetProperties anyway.
        foreach (var p in type.GetProperties(BindingFlags.FlattenHierarchy | BindingFlags.Instance | BindingFlags.Public))
        {
            dict.TryAdd(p.Name.ToLowerInvariant(), p);
        }

        // Two threads can race here; TryAdd keeps the first dictionary, but the loser still
        // returns its own copy.
        TypePublicProperties.TryAdd(type, dict);
        return dict;
    }

    /// <summary>
    /// The properties of an interface and of the interfaces it extends.
    /// </summary>
    public static IEnumerable<PropertyInfo> PropertiesFromInterface(this Type type) => type.GetProperties().Concat(type.GetInterfaces().SelectMany(i => i.GetProperties()));

    /// <summary>
    /// The public properties whose type converts to and from a string, keyed by lower-cased name.
    /// </summary>
    public static ConcurrentDictionary<string, PropertyInfo> StringablePublicProperties(this Type type) => new(type.PublicProperties().Where(pair => pair.Value.PropertyType.IsStringable()));

    /// <summary>
    /// True for types with a TypeConverter, their nullable forms, and enums.
    /// </summary>
    public static bool IsStringable(this Type type)
    {
        var underlying = Nullable.GetUnderlyingType(type) ?? type;
        return underlying.IsEnum || TypeConverters.TypeConverters.IsAvailableFor(type) || TypeConverters.TypeConverters.IsAvailableFor(underlying);
    }

    public static bool IsNullableEnum(this Type type) => Nullable.GetUnderlyingType(type)?.IsEnum == true;

    public static bool HasInterface(this Type type, Type interfaceType) => interfaceType.IsAssignableFrom(type);
}
