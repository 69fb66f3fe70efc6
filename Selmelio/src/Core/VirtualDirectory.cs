namespace Selmelio.Core;

/// <summary>
/// A virtual directory entry of the server settings.
/// </summary>
public class VirtualDirectory
{
}
