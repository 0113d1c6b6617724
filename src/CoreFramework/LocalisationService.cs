// shell: to be written
using UnityEngine;

namespace CoreFramework {
    public class LocalisationService : Service { }
}
