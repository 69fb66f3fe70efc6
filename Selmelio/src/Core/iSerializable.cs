namespace Selmelio.Core;

/// <summary>
/// Marks models that are serialized to JSON and mapped to columns.
/// </summary>
public interface iSerializable
{
}
