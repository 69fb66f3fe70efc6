/*
 * Names three file actions, Copy, Move and Delete, valued 0 to 2.
 */
namespace Selmelio.Core
{
	public enum FileOperations
	{
		Copy,
		Move,
		Delete
	}
}
