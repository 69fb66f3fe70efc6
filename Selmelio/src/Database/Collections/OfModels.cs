namespace Selmelio.Database.OfModels
{
    /// <summary>
    /// The namespace that OfItemOnCrud and OfItemsCategoryBase import; its models live in
    /// Selmelio.Database.Collections.
    /// </summary>
    internal static class Namespace
    {
    }
}
