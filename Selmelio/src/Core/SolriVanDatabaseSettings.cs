/*
 * Database connection settings that ToEnvironmentConfiguration copies into
 * EnvironmentConfiguration's database fields.
 */
namespace Selmelio.Core {
    public class SolriVanDatabaseSettings {
        public string Type { get; set; }
        public int Port { get; set; }
        public string Server { get; set; }
        public string Database { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
