namespace Selmelio.Core;

public static class AssemblyExtensions
{
	/// <summary>
	/// Every concrete type of the loaded assemblies that is a T.
	/// </summary>
	public static IEnumerable<Type> TypesFor<T>() => AppDomain.CurrentDomain.GetAssemblies()
		.Where(a => !a.IsDynamic)
		.SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
		.Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
}
