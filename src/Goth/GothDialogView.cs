// shell: to be written
using CoreFramework;
using UnityEngine;

namespace Goth
{
	public class GothDialogView : DialogView
	{
		protected virtual void Awake() { }
		protected virtual void OnPresenting() { }
		protected virtual void OnDismissing() { }
		protected virtual void OnBackButtonPressed() { }
		public virtual void TriggerDismiss() { }
	}
}
