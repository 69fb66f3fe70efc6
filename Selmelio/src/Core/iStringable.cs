/*
 * Any class meets this contract through its inherited Object.ToString.
 */
namespace Selmelio.Core;

public interface iStringable
{
	string ToString();
}
