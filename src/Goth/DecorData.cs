namespace Goth
{
	/// <summary>
	/// A row of the decor table: m_id is the row index, which is what rooms save.
	/// </summary>
	public sealed class DecorData
	{
		public enum DecorType
		{
			Side,
			Middle
		}

		/// <summary>
		/// The decor new rooms start with, one {left, middle, right} layout a room in turn.
		/// </summary>
		public static readonly int[][] startingRoomsDecor =
		{
			new int[] { 0, 1, 2 },
			new int[] { 2, 3, 0 },
			new int[] { 0, 3, 2 }
		};

		public int m_id;
		public string m_prefabName;
		public DecorType m_decorType;
		public int m_furnitureTier;
		public int m_grindCost;

		public static bool IsStartingDecorIndex(int decorIndex)
		{
			foreach (int[] layout in startingRoomsDecor)
			{
				if (System.Array.IndexOf(layout, decorIndex) >= 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
