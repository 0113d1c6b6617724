using UnityEngine;

namespace Goth
{
	/// <summary>
	/// A row of the paint table; rooms save its row index as their background id.
	/// </summary>
	public sealed class PaintData
	{
		public Color m_primaryColour;
		public Color m_secondaryColour;
		public int m_grindCost;

		/// <summary>
		/// New rooms start with paint 0.
		/// </summary>
		public static bool IsStartingPaintIndex(int paintIndex)
		{
			return paintIndex == 0;
		}
	}
}
