/*
 * Names deployment stages, with None as the default value 0.
 */
namespace Selmelio.Core;

public enum EnvironmentType
{
	None,
	Development,
	QA,
	Beta,
	Production,
	Live
}
