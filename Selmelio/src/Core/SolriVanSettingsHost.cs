/*
 * Domain name and SSL flag used to build the domain and SSL parts of an EnvironmentConfiguration.
 */
namespace Selmelio.Core {
    public class SolriVanSettingsHost {
        public string Domain { get; set; }
        public bool SSLEnabled { get; set; }
    }
}
