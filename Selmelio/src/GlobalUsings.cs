global using System.Collections.Concurrent;
global using Newtonsoft.Json;
global using Selmelio.Core;
