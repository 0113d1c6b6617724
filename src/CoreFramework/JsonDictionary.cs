using System.Collections.Generic;

namespace CoreFramework.Json {
    /// <summary>
    /// A JSON object: what JsonWrapper parses objects into, and what Serialize methods build.
    /// </summary>
    public class JsonDictionary : Dictionary<string, object> {
    }
}
