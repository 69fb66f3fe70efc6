namespace Selmelio.Core;

public static class ActionExtensions
{
	/// <summary>
	/// A thread-safe lazy value built once by the getter.
	/// </summary>
	public static Lazy<T> GetLazy<T>(Func<T> getter) => new Lazy<T>(getter, true);
}
