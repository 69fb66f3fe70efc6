/*
 * Groups shared constants: hyphenated lowercase action names, the service names, install paths,
 * executable and configuration file names for an agent and an upgrader service, integer command
 * codes, and the repository base URL.
 */
namespace Selmelio.Core;

public static class Settings
{
	public static class Actions
	{
		public const string BackupDatabases = "backup-database";
		public const string Test = "test";
		public const string Message = "message";
		public const string RunDailies = "run-dailies";
		public const string RunHourlies = "run-hourlies";
		public const string Start = "start";
		public const string Pause = "pause";
		public const string ServiceAction = "service-action";
		public const string Restart = "restart";
		public const string Stop = "stop";
		public const string Upgrade = "upgrade";
		public const string UpgradeUpgrader = "upgrade-upgrader";
		public const string InstallPostBuild = "install-postbuild";
		public const string SettingsGet = "settings-get";
		public const string SettingsUpdate = "settings-update";
	}

	public static class SolriVan
	{
		public static class Agent
		{
			public const string ServiceName = "SolriVanAgent";
			/// <summary>
			/// Verbatim strings, so the backslashes are literal path separators.
			/// </summary>
			public const string DefaultInstallPath = @"C:\Program Files\SolriVanAgent";
			/// <summary>
			/// Concatenation with a const gives a compile-time constant; assemblies compiled
			/// against it keep the old value until they are rebuilt.
			/// </summary>
			public const string DownloadUrl = RepoUrl + "/remote/?action=service-download-2";
			public const string ExeFileName = "Selmelio.Service.exe";
			public const string ConfigurationFileName = "service-config.json";
		}

		public static class Commands
		{
			/// <summary>
			/// The codes run from 200 (Upgrade) to 203 (Restart), and each value is distinct.
			/// </summary>
			public const int Restart = 203;
			public const int Start = 202;
			public const int Stop = 201;
			public const int Upgrade = 200;
		}

		public static class Upgrader
		{
			public const string ServiceName = "SolriVanWatchdog";
			public const string DefaultInstallPath = @"C:\Program Files\SolriVanWatchdog";
			public const string DownloadUrl = RepoUrl + "/remote/?action=service-upgrader-download-2";
			public const string ExeFileName = "Selmelio.ServiceUpgrader.exe";
		}

	}

	public const string RepoUrl = "https://repo.example";
}
