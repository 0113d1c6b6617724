// shell: to be written
using UnityEngine;

namespace CoreFramework {
    public class SaveDataService : Service { }
}
