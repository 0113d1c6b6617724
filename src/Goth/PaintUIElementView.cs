/*
 * Each instance is one swatch in the paint catalog: Initialise stores the catalog and index and
 * tints the image with that index's primary room colour, and a click reports the index back to the
 * catalog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Goth
{
	public sealed class PaintUIElementView : MonoBehaviour
	{
		[SerializeField]
		private Image m_image;
		private RoomPaintCatalogView m_catalogView;

		public int m_index{ get; private set; }

		private Color m_paintPrimaryColour = Color.black;

		private void Awake()
		{
		}

		public void Initialise(RoomPaintCatalogView catalogView, HotelDataService hotelDataService, int index)
		{
			m_catalogView = catalogView;
			m_index = index;

			Color dummyColour;
			// The primary colour is written straight into the field, and the secondary colour is
			// discarded.
			hotelDataService.GetRoomColours(index, out m_paintPrimaryColour, out dummyColour);
			m_image.color = m_paintPrimaryColour;
		}

		public void TriggerClicked()
		{
			m_catalogView.TriggerPaintClicked(m_index);
		}
	}
}
