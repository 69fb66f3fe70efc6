/*
 * Collection whose rows carry a type-name column that chooses which subclass of T each record
 * becomes. Types holds T itself when concrete, plus the types from AssemblyExtensions.TypesFor<T>,
 * keyed by FullName, and is built on first access per instance. CreateInstance uses the default
 * type for an empty name, the matching type for a known name, and otherwise the default type or
 * null, which Query then drops.
 */
using System.Collections.Concurrent;
using Selmelio.Core;
using Selmelio.Database.Ado;

namespace Selmelio.Database.Collections;

public abstract class DbItemsAbstracts<T, TModel>
    (Ado.Database database, string tableName, Type? defaultType)
    : DbItems<T, TModel>(database, tableName) where T : DbItem where TModel : DbItemData<T>
{
    public const string TypeNameKey = "__typename__";

    /// <summary>
    /// The static getter runs once per collection instance, on the first read of Types.
    /// </summary>
    private Lazy<ConcurrentDictionary<string, Type>> _Types { get; } = new(TypesGetter);
    public ConcurrentDictionary<string, Type> Types => _Types.Value;

    private Type? DefaultType { get; } = defaultType;

    private static ConcurrentDictionary<string, Type> TypesGetter()
    {
        var value = new ConcurrentDictionary<string, Type>();
        var type = typeof(T);
        if (!type.IsAbstract && !type.IsInterface)
            value.TryAdd(type.FullName, type);
        foreach (var abstraction in AssemblyExtensions.TypesFor<T>())
            value.TryAdd(abstraction.FullName, abstraction);
        return value;
    }

    public override T? CreateInstance(Record record)
    {
        var name = record.Data.Get(TypeNameKey);
        if (name.IsEmpty() && DefaultType is not null)
        {
            return (T?)Activator.CreateInstance(DefaultType, record);
        }
        else if (Types.TryGetValue(name, out var type))
        {
            return (T?)Activator.CreateInstance(type, record);
        }
        else
        {
            if (DefaultType is null) return default;
            return (T?)Activator.CreateInstance(DefaultType, record);
        }
    }
}
