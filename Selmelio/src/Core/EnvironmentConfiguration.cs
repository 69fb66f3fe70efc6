namespace Selmelio.Core;

/// <summary>
/// The runtime environment: database connection, environment type, proxy, virtual directories and host.
/// </summary>
public class EnvironmentConfiguration
{
	public string DatabaseType { get; set; }
	public string DatabaseInstance { get; set; }
	public string Database { get; set; }
	public string DatabaseUsername { get; set; }
	public string DatabasePassword { get; set; }
	public string EnvironmentTypeName { get; set; }
	public bool IsBehindProxy { get; set; }
	public List<VirtualDirectory> VirtualDirectories { get; set; }
	public string Domain { get; set; }
	public SslConfig Ssl { get; set; }

	public class SslConfig
	{
		public string Domain { get; set; }
		public bool IsEnabled { get; set; }
	}
}
