/*
 * Defines a converter that reports success as a bool, outputs the converted value, and exposes a
 * Type.
 */
using System;

namespace Selmelio.Core.TypeConverters;

public interface iTypeConverter
{
	bool To<TOut>(object value, out TOut output);
	Type Type { get; }
}
