using System;
using System.Collections.Generic;
using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// Shows dialogs as a stack in one container kept across scenes. A priority dialog goes on top
    /// of every open dialog; any other goes on top of the other dialogs but stays under the open
    /// priority ones. A dialog leaves the stack when it has finished dismissing.
    /// </summary>
    public class DialogService : Service {
        private readonly List<DialogView> m_openDialogs = new List<DialogView>();
        private Transform m_dialogContainer;

        /// <summary>
        /// Raised after a dialog has been pushed and has started presenting.
        /// </summary>
        public event Action<DialogView> DialogPushedEvent;

        public Transform DialogContainer {
            get {
                if (m_dialogContainer == null) {
                    GameObject container = new GameObject("DialogContainer", typeof(Canvas));
                    UnityEngine.Object.DontDestroyOnLoad(container);
                    m_dialogContainer = container.transform;
                }
                return m_dialogContainer;
            }
        }

        /// <summary>
        /// onDismissed runs once the dialog has finished dismissing.
        /// </summary>
        public void PushDialog(DialogView dialog, Action onDismissed = null) {
            Push(dialog, false, onDismissed);
        }

        public void PushPriorityDialog(DialogView dialog, Action onDismissed = null) {
            Push(dialog, true, onDismissed);
        }

        /// <summary>
        /// Does nothing for a dialog that is not open or is already dismissing.
        /// </summary>
        public void DismissDialog(DialogView dialog) {
            if (m_openDialogs.Contains(dialog)) {
                dialog.Dismiss();
            }
        }

        public bool AreDialogsOpen() {
            return m_openDialogs.Count > 0;
        }

        public bool IsTopDialog(DialogView dialog) {
            return m_openDialogs.Count > 0 && m_openDialogs[m_openDialogs.Count - 1] == dialog;
        }

        internal void RemoveDialog(DialogView dialog) {
            m_openDialogs.Remove(dialog);
        }

        private void Push(DialogView dialog, bool priority, Action onDismissed) {
            if (m_openDialogs.Contains(dialog)) {
                Debug.LogWarningFormat("Dialog '{0}' is already open", dialog.name);
                return;
            }

            int index = m_openDialogs.Count;
            while (!priority && index > 0 && m_openDialogs[index - 1].IsPriority) {
                index--;
            }
            m_openDialogs.Insert(index, dialog);

            foreach (DialogView openDialog in m_openDialogs) {
                openDialog.transform.SetAsLastSibling();
            }

            dialog.Present(this, priority, onDismissed);
            if (DialogPushedEvent != null) {
                DialogPushedEvent(dialog);
            }
        }
    }
}
