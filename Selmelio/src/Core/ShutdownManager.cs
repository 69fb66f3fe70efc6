using System.Collections.Concurrent;

namespace Selmelio.Core;

/// <summary>
/// Process-wide shutdown: registered callbacks run once when Shutdown is called.
/// </summary>
public static class ShutdownManager
{
	public static ConcurrentBag<Action> OnShutdown { get; } = new();

	public static bool IsShuttingDown { get; private set; }

	public static void Shutdown()
	{
		IsShuttingDown = true;
		foreach (var callback in OnShutdown)
			callback();
	}
}
