/*
 * Writes log lines to the console as "[category] text"; the object overloads use the caller's
 * runtime type name as the category.
 */
using System;

namespace Selmelio.Core.NET8;

public static class LoggingServiceExtensions
{
	public static void Log(string cat, string text)
	{
		Console.WriteLine("[" + cat + "] " + text);
	}

	public static void Log(this object o, string text)
	{
		Log(o.GetType().Name, text);
	}

	public static void Log(this object o, string text, string text2)
	{
		Log(o.GetType().Name, "[" + text + "] " + text2);
	}
}
