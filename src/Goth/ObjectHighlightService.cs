using CoreFramework;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Goth
{
	/// <summary>
	/// Owns the object highlight overlay: its camera mirrors a game camera into a render texture, and
	/// the pointer click, down and up on its input capture are relayed to the service's listeners.
	/// </summary>
	public class ObjectHighlightService : Service
	{
		private const string k_viewPrefabPath = "Prefabs/UI/ObjectHighlightView";

		private ObjectHighlightView m_view = null;

		public event ObjectHighlightInputCapture.PointerDelegate PointerClick;
		public event ObjectHighlightInputCapture.PointerDelegate PointerDown;
		public event ObjectHighlightInputCapture.PointerDelegate PointerUp;

		/// <summary>
		/// Creates the overlay on first use, kept across scenes, and shows it over the target camera.
		/// </summary>
		public ObjectHighlightView Show(Camera targetCamera)
		{
			if (m_view == null)
			{
				m_view = ResourceUtils.LoadAndInstantiateGameObject(k_viewPrefabPath).GetComponent<ObjectHighlightView>();
				Object.DontDestroyOnLoad(m_view.gameObject);
				m_view.InputCapture.PointerClick += OnPointerClick;
				m_view.InputCapture.PointerDown += OnPointerDown;
				m_view.InputCapture.PointerUp += OnPointerUp;
			}

			m_view.Initialise(targetCamera);
			return m_view;
		}

		public void Hide()
		{
			if (m_view != null)
			{
				m_view.SetActive(false);
			}
		}

		private void OnPointerClick(PointerEventData eventData)
		{
			if (PointerClick != null)
			{
				PointerClick(eventData);
			}
		}

		private void OnPointerDown(PointerEventData eventData)
		{
			if (PointerDown != null)
			{
				PointerDown(eventData);
			}
		}

		private void OnPointerUp(PointerEventData eventData)
		{
			if (PointerUp != null)
			{
				PointerUp(eventData);
			}
		}
	}
}
