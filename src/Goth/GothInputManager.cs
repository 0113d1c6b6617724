using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The Corgi input manager of the level: input can be switched off while a screen is up, and
	/// the on-screen controls hidden.
	/// </summary>
	public sealed class GothInputManager : MoreMountains.CorgiEngine.InputManager
	{
		[SerializeField] private GameObject m_mobileControls = null;

		public bool InputDetectionActive { get; private set; } = true;

		public void SetActive(bool active)
		{
			InputDetectionActive = active;
		}

		public void SetHUDVisible(bool visible)
		{
			m_mobileControls.SetActive(visible);
		}
	}
}
