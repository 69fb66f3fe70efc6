/*
 * Holds a numeric build version together with an array of module ids.
 */
namespace Selmelio.Core {
    public class BuildInfo {
        public long Version { get; set; }
        public string[] ModuleIds { get; set; }
    }
}
