using CoreFramework;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Owns the object highlight overlay, whose camera mirrors a game camera into a render texture.
	/// </summary>
	public class ObjectHighlightService : Service
	{
		private const string k_viewPrefabPath = "Prefabs/UI/ObjectHighlightView";

		private ObjectHighlightView m_view = null;

		/// <summary>
		/// Creates the overlay on first use and shows it over the target camera.
		/// </summary>
		public ObjectHighlightView Show(Camera targetCamera)
		{
			if (m_view == null)
			{
				m_view = ResourceUtils.LoadAndInstantiateGameObject(k_viewPrefabPath).GetComponent<ObjectHighlightView>();
			}

			m_view.Initialise(targetCamera);
			return m_view;
		}
	}
}
