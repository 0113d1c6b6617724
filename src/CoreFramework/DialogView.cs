// shell: to be written
using UnityEngine;

namespace CoreFramework {
    public class DialogView : MonoBehaviour {
        public virtual void Initialise(DialogService dialogService) { }
        protected virtual System.Collections.IEnumerator Presenting() { yield break; }
        protected virtual System.Collections.IEnumerator Dismissing() { yield break; }
    }
}
