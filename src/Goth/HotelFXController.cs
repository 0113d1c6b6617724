/*
 * Plays one-shot particle effects on the hotel map, placed at a room or floor position before each
 * play. An item reveal reuses the systems in m_particleItemReveal: side decor shifts one system
 * left or right of the room, and Paint fires three systems across the room. A floor reveal plays
 * the unlock and congratulations effects together at the floor's position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Goth {
	public sealed class HotelFXController : MonoBehaviour {
		/// <summary>
		/// Distance along x between the middle decor slot and each side slot. For example, a room
		/// at x = 10 puts the left burst at 7.8 and the right burst at 12.2.
		/// </summary>
		private const float k_offsetSideDecor = 2.2f;

		[SerializeField]
		private ParticleSystem m_particleFloorUnlock = null;
		[SerializeField]
		private ParticleSystem m_particleCongratulations = null;
		[SerializeField]
		private List<ParticleSystem> m_particleItemReveal = new List<ParticleSystem>();

		void Awake()
		{

		}

		/// <summary>
		/// Indexes m_particleItemReveal directly. The decor targets need at least one entry and
		/// Paint needs three.
		/// </summary>
		public void TriggerItemReveal(HotelRoomView focusedRoom, HotelSceneController.RenovationTarget renovationTarget)
		{
			Vector3 offsetPosition = focusedRoom.transform.position;

			switch(renovationTarget)
			{
			case HotelSceneController.RenovationTarget.DecorLeft:
				offsetPosition.x -= k_offsetSideDecor;
				m_particleItemReveal[0].transform.localPosition = offsetPosition;
				m_particleItemReveal[0].Play();
				break;
			case HotelSceneController.RenovationTarget.DecorMiddle:
				m_particleItemReveal[0].transform.localPosition = offsetPosition;
				m_particleItemReveal[0].Play();
				break;
			case HotelSceneController.RenovationTarget.DecorRight:
				offsetPosition.x += k_offsetSideDecor;
				m_particleItemReveal[0].transform.localPosition = offsetPosition;
				m_particleItemReveal[0].Play();
				break;
			// Paint changes the whole room, so a burst plays at the left, middle and right slots
			// at once.
			case HotelSceneController.RenovationTarget.Paint:
				m_particleItemReveal[0].transform.localPosition = offsetPosition + new Vector3(-k_offsetSideDecor, 0f, 0f);
				m_particleItemReveal[1].transform.localPosition = offsetPosition;
				m_particleItemReveal[2].transform.localPosition = offsetPosition + new Vector3(k_offsetSideDecor, 0f, 0f);
				m_particleItemReveal[0].Play();
				m_particleItemReveal[1].Play();
				m_particleItemReveal[2].Play();
				break;
			// Any other target only logs an error and plays nothing.
			default:
				Debug.LogErrorFormat("Unexpected renovation target: {0}", renovationTarget);
				break;
			}
		}

		/// <summary>
		/// Both effects take the same position, so they play on top of each other.
		/// </summary>
		public void TriggerFloorReveal(HotelFloorView targetFloor)
		{
			Vector3 position = targetFloor.transform.position;

			m_particleFloorUnlock.transform.localPosition = position;
			m_particleFloorUnlock.Play();

			m_particleCongratulations.transform.localPosition = position;
			m_particleCongratulations.Play();
		}
	}
}
