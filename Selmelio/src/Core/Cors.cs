/*
 * Holds the list of allowed origins for CORS.
 */
using System.Collections.Generic;

namespace Selmelio.Core {
    public class Cors {
        public List<string> AllowedOrigins { get; set; }
    }
}
