/*
 * Moves a dialog through Hidden, Presenting, Revealed and Dismissing, each step driven by a
 * coroutine that wraps the overridable Presenting or Dismissing routine. DialogService calls
 * Present when it pushes the dialog and Dismiss when asked to dismiss it. When the dismiss routine
 * ends, the view removes itself from the service's stack, deactivates, and only then runs the
 * stored callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// A dialog that its DialogService pushes and dismisses: it is active while open, and revealed
    /// once its Presenting coroutine has finished.
    /// </summary>
    public class DialogView : MonoBehaviour {
        private enum State {
            Hidden,
            Presenting,
            Revealed,
            Dismissing
        }

        private State m_state = State.Hidden;
        private Coroutine m_transition;
        private Action m_onDismissed;

        protected DialogService DialogService { get; private set; }

        internal bool IsPriority { get; private set; }

        public virtual void Initialise(DialogService dialogService) {
            DialogService = dialogService;
        }

        public bool IsRevealed() {
            return m_state == State.Revealed;
        }

        protected virtual IEnumerator Presenting() {
            yield break;
        }

        protected virtual IEnumerator Dismissing() {
            yield break;
        }

        /// <summary>
        /// A dialog destroyed while open leaves its service's stack.
        /// </summary>
        protected void OnDestroy() {
            if (DialogService != null) {
                DialogService.RemoveDialog(this);
            }
        }

        internal void Present(DialogService dialogService, bool priority, Action onDismissed) {
            DialogService = dialogService;
            IsPriority = priority;
            m_onDismissed = onDismissed;
            m_state = State.Presenting;
            gameObject.SetActive(true);
            m_transition = StartCoroutine(PresentRoutine());
        }

        internal void Dismiss() {
            // A second Dismiss while dismissing is ignored, so the dismiss routine is not
            // restarted and the callback runs once.
            if (m_state == State.Dismissing) {
                return;
            }
            // Dismissing in the middle of presenting stops that coroutine, so the dialog never
            // reaches Revealed.
            if (m_transition != null) {
                StopCoroutine(m_transition);
            }
            m_state = State.Dismissing;
            m_transition = StartCoroutine(DismissRoutine());
        }

        private IEnumerator PresentRoutine() {
            yield return Presenting();
            m_state = State.Revealed;
            m_transition = null;
        }

        private IEnumerator DismissRoutine() {
            yield return Dismissing();
            m_state = State.Hidden;
            m_transition = null;
            // Removal happens before the callback, so the callback sees a stack without this
            // dialog.
            DialogService.RemoveDialog(this);
            // The field is cleared before the callback runs, so a callback that pushes this dialog
            // again keeps the new callback that Present stores.
            Action onDismissed = m_onDismissed;
            m_onDismissed = null;
            gameObject.SetActive(false);
            onDismissed.SafeInvoke();
        }
    }
}
