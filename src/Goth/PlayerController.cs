using MoreMountains.CorgiEngine;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The level's player: the Corgi character that it plays.
	/// </summary>
	public sealed class PlayerController : MonoBehaviour
	{
		[SerializeField] private Character m_character = null;

		public Character Character { get { return m_character; } }
	}
}
