using CoreFramework;
using DG.Tweening;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Shows rewards that have already been credited: the ceremony only shows, it credits nothing.
	/// </summary>
	public sealed class RewardsService : Service
	{
		private const string k_prefabPathRewardItem = "Prefabs/UI/LootBoxRewards/";
		private const float k_ceremonyDuration = 1f;
		private const float k_riseDistance = 200f;

		/// <summary>
		/// The item's reward art rises from the world position and shrinks away, then is destroyed.
		/// </summary>
		public void PlayRewardCeremony(LootBoxData.LootBoxItem item, int count, Vector3 worldPosition)
		{
			Transform container = GlobalDirector.Service<DialogService>().DialogContainer;
			GameObject rewardObject = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathRewardItem + item, container);
			rewardObject.name = string.Format("RewardCeremony{0}x{1}", item, count);
			rewardObject.transform.position = worldPosition;

			Sequence sequence = DOTween.Sequence();
			sequence.Append(rewardObject.transform.DOMove(worldPosition + Vector3.up * k_riseDistance, k_ceremonyDuration));
			sequence.Join(rewardObject.transform.DOScale(0f, k_ceremonyDuration).SetEase(Ease.InBack));
			sequence.OnComplete(() => Object.Destroy(rewardObject));
		}
	}
}
