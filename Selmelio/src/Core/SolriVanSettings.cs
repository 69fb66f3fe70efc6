/*
 * Holds the settings for a SolriVan environment and converts them into an
 * EnvironmentConfiguration.
 */
using System.Collections.Generic;
using System.Linq;
using Selmelio.Core;
using System;

namespace Selmelio.Core {
    public class SolriVanSettings {
        public SolriVanDatabaseSettings Database { get; set; }
        public string EnvironmentMode { get; set; }
        public bool IsBehindProxy { get; set; }
        public SolriVanSettingsHost Host { get; set; }
        public string LoggingServerUrl { get; set; }
        public bool? HourlyJobs { get; set; }
        public VirtualDirectory[] VirtualDirectories { get; set; }

        public Cors Cors { get; set; }

        /// <summary>
        /// A null Database leaves every database field null instead of throwing.
        /// </summary>
        public EnvironmentConfiguration ToEnvironmentConfiguration() {
            var ret = new EnvironmentConfiguration() {
                DatabaseType = this.Database?.Type,
                DatabaseInstance = this.Database?.Server,
                Database = this.Database?.Database,
                DatabaseUsername = this.Database?.Username,
                DatabasePassword = this.Database?.Password,
                EnvironmentTypeName = this.EnvironmentMode,
                IsBehindProxy = this.IsBehindProxy,
            };

            // A null array becomes an empty list, so VirtualDirectories on the result is never
            // null.
            if(VirtualDirectories is null) {
                ret.VirtualDirectories = new List<VirtualDirectory>();
            } else {
                ret.VirtualDirectories = VirtualDirectories.ToList();
            }
            


            // Without a Host, Domain and Ssl keep whatever EnvironmentConfiguration starts with.
            // With a Host, its Domain fills both the domain and the SSL settings.
            if(Host != null) {
                ret.Domain = Host.Domain;
                ret.Ssl = new EnvironmentConfiguration.SslConfig() { Domain = Host.Domain, IsEnabled = Host.SSLEnabled };
                
            }
            return ret;
        }
    }
}
