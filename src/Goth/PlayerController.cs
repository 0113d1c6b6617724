using MoreMountains.CorgiEngine;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The level's player: the Corgi character, dead at zero health or in the Dead condition, and
	/// brought back with the health it started with.
	/// </summary>
	public sealed class PlayerController : MonoBehaviour
	{
		[SerializeField] private Character m_character = null;

		private float m_startHealth;

		public Character Character { get { return m_character; } }

		private void Awake()
		{
			m_startHealth = m_character._health.CurrentHealth;
		}

		public bool IsDead()
		{
			return m_character._health.CurrentHealth <= 0 || m_character.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead;
		}

		public void Revive()
		{
			m_character._health.CurrentHealth = m_startHealth;
			m_character.ConditionState.CurrentState = CharacterStates.CharacterConditions.Normal;
		}
	}
}
