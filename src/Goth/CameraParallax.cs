using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Moves a backdrop layer with the camera by a fraction of the camera's movement: 0 stays put
	/// with the hotel, 1 moves with the camera.
	/// </summary>
	public sealed class CameraParallax : MonoBehaviour
	{
		[SerializeField]
		private Vector2 m_parallaxFactor = Vector2.zero;

		private Transform m_cameraTransform;
		private Vector3 m_cameraStartPosition;
		private Vector3 m_startPosition;

		public void Enable(Camera camera)
		{
			m_cameraTransform = camera.transform;
			m_cameraStartPosition = m_cameraTransform.position;
			m_startPosition = transform.localPosition;
		}

		private void LateUpdate()
		{
			if (m_cameraTransform == null)
			{
				return;
			}

			Vector3 cameraOffset = m_cameraTransform.position - m_cameraStartPosition;
			Vector3 position = m_startPosition;
			position.x += cameraOffset.x * m_parallaxFactor.x;
			position.y += cameraOffset.y * m_parallaxFactor.y;
			transform.localPosition = position;
		}
	}
}
