/*
 * Drives the loot box reward popup: it shows the chest art and title for the box, instantiates the
 * reward's prefab, and formats its count text. Initialise must run before the dialog is presented.
 * It fills a reward list and shows the first entry; OpenBox switches the chest to its open state,
 * and Confirm runs a shrink tween that moves to the next entry or dismisses once the list is
 * exhausted. On dismissal, currency-type rewards are handed to the rewards service for a fly-out
 * ceremony, and a PopUpClosed notification is posted.
 */
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using TMPro;
using UnityEngine;
using CoreFramework;

namespace Goth
{
	public sealed class LootBoxDialog : GothDialogView
	{
		private const string k_keyTimed = "Timed";
		private const string k_keyKeys = "Keys";
		private const string k_keyPremium = "Premium";
		private const string k_openState = "Open";
		private const string k_closedState = "Closed";
		private const float k_breatheScale = 1.1f;
		private const float k_breatheDuration = 0.5f;
		private const float k_rotationSpeed = 10f;
		private const float k_ceremonyDuration = 0.5f;
		private const float k_localZ = 0f;

		/// <summary>
		/// Axis the god ray transforms spin around each frame; set in the constructor to the
		/// forward (Z) axis.
		/// </summary>
		private readonly Vector3 k_rotationAxis;
		/// <summary>
		/// Maps each reward item type to a Resources prefab path. InfiniteEnergy shares the Energy
		/// prefab, and any type missing here makes the indexer lookups in Initialise throw.
		/// </summary>
		private readonly Dictionary<LootBoxData.LootBoxItem, string> k_itemPrefabPaths;

		[SerializeField] private LocalisedTextComponent m_textTitleScript;
		[SerializeField] private TextMeshProUGUI m_textContents;
		[SerializeField] private TextMeshProUGUI m_textTapToOpen;
		[SerializeField] private Transform m_chestTransform;
		[SerializeField] private Transform[] m_godRayTransforms;
		[SerializeField] private ParticleSystem m_openParticles;
		[SerializeField] private ParticleSystem m_closedParticles;
		[SerializeField] private Transform m_contentsTransform;
		[SerializeField] private StateComponent m_stateComponent;

		//Chest visual
		[SerializeField] private GameObject m_lootBoxImageTimed;
		[SerializeField] private GameObject m_lootBoxImageKeys;
		[SerializeField] private GameObject m_lootBoxImagePremium;
		[SerializeField] private GameObject m_lootBoxImageFloorOne;
		[SerializeField] private GameObject m_lootBoxImageFloorTwo;
		[SerializeField] private GameObject m_lootBoxImageFloorThree;
		[SerializeField] private GameObject m_lootBoxImageFloorAbove;
		/// <summary>
		/// True from the moment DisplayNextReward builds its shrink sequence until that sequence
		/// completes; Confirm ignores input while it is set.
		/// </summary>
		private bool m_ceremonyPlaying;
		/// <summary>
		/// Position of m_activeReward within m_rewards; reset to zero by Initialise and advanced in
		/// the sequence completion callback.
		/// </summary>
		private int m_rewardIndex;

		private RewardsService m_rewardsService;
		private Tweener m_tapBreathTween;
		private Sequence m_rewardSequence;

		/// <summary>
		/// Rewards built by Initialise, in display order; SendRewards walks the whole list on
		/// dismissal.
		/// </summary>
		private List<RewardData> m_rewards;
		private RewardData m_activeReward;

		/// <summary>
		/// Reused buffer for reward display text; its length is reset to zero before each build.
		/// </summary>
		private StringBuilder m_stringBuilder;

		/// <summary>
		/// One displayable reward: the spawned prefab instance, its formatted text, and the item
		/// type and count used later by SendRewards.
		/// </summary>
		private struct RewardData
		{
			public GameObject m_rewardItem;
			public string m_displayText;
			public LootBoxData.LootBoxItem m_lootBoxItem;
			public int m_count;
		}

		public LootBoxDialog()
		{
			k_rotationAxis = Vector3.forward;
			k_itemPrefabPaths = new Dictionary<LootBoxData.LootBoxItem, string>
			{
				{ LootBoxData.LootBoxItem.Grind, "Prefabs/UI/LootBoxRewards/Grind" },
				{ LootBoxData.LootBoxItem.Premium, "Prefabs/UI/LootBoxRewards/Premium" },
				{ LootBoxData.LootBoxItem.BoostHealth, "Prefabs/UI/LootBoxRewards/BoostHealth" },
				{ LootBoxData.LootBoxItem.BoostSeeker, "Prefabs/UI/LootBoxRewards/BoostSeeker" },
				{ LootBoxData.LootBoxItem.BoostHoover, "Prefabs/UI/LootBoxRewards/BoostHoover" },
				{ LootBoxData.LootBoxItem.Energy, "Prefabs/UI/LootBoxRewards/Energy" },
				{ LootBoxData.LootBoxItem.InfiniteEnergy, "Prefabs/UI/LootBoxRewards/Energy" },
				{ LootBoxData.LootBoxItem.Key, "Prefabs/UI/LootBoxRewards/Key" },
				{ LootBoxData.LootBoxItem.CharacterPedro, "Prefabs/UI/LootBoxRewards/CharacterPedro" },
				{ LootBoxData.LootBoxItem.CharacterWendy, "Prefabs/UI/LootBoxRewards/CharacterWendy" },
				{ LootBoxData.LootBoxItem.CharacterHank, "Prefabs/UI/LootBoxRewards/CharacterHank" }
			};

			m_rewards = new List<RewardData>();
			m_stringBuilder = new StringBuilder();
		}

		private BankAccount m_bankAccount;

		protected override void Awake()
		{
			base.Awake();
			// The bank account is what GetCharacterAvailability checks and deposits into when
			// granting characters.
			m_bankAccount = GlobalDirector.Service<BankService>().GetAccount("DefaultPlayerBank");
			
			// Use Cyrillic font when game is in Cyrillic mode
			TMP_FontAsset cyrillicFont = GlobalDirector.Service<LanguageService>().GetCyrillicFont();
			// When no Cyrillic font is returned, both text fields keep their default font.
			if (cyrillicFont != null)
			{
				m_textContents.font = cyrillicFont;
				m_textTapToOpen.font = cyrillicFont;
			}
		}

		private void OnDestroy()
		{
			TweenUtils.Stop(m_tapBreathTween);
		}

		private void Update()
		{
			foreach (var godRayTransform in m_godRayTransforms)
			{
				//note each particle has been rotate 45degs offset already
				Vector3 rotation = k_rotationAxis * k_rotationSpeed * Time.deltaTime;
				godRayTransform.Rotate(rotation);
			}
		}

		protected override void OnPresenting()
		{
			// Each presentation starts with the chest closed and the "tap to open" prompt pulsing,
			// so OnBackButtonPressed opens the box before it confirms.
			m_stateComponent.SetState(k_closedState);
			PlayBreathingTween();

			// Fetched lazily here and kept; OnDismissing relies on it being set before SendRewards
			// runs.
			if (m_rewardsService == null)
			{
				m_rewardsService = GlobalDirector.Service<RewardsService>();
			}
		}

		protected override void OnDismissing()
		{
			TweenUtils.Stop(m_tapBreathTween);
			m_closedParticles.Play();
			m_openParticles.Stop();

			// Rewards are sent only after the breathing tween has been stopped and the particles
			// swapped, so the fly-out ceremony starts as the dialog closes.
			SendRewards();

			var notificationService = GlobalDirector.Service<NotificationService>();
			notificationService.PostNotification(NotificationType.PopUpClosed);
		}

		/// <summary>
		/// Rebuilds the dialog for one box: it clears previous reward prefabs, picks chest art and
		/// title from data.m_id, spawns the prefab for rewardItem, and builds its text. Only one
		/// reward is added per call, so the first Confirm after opening runs the shrink tween and
		/// then dismisses.
		/// </summary>
		public void Initialise(LootBoxData data, LootBoxContentsData rewardItem)
		{
			//clear contents
			int childCount = m_contentsTransform.childCount;
			// Unity defers Destroy until the end of the frame, so the children stay in place and
			// indexing by the count taken before the loop reaches each one.
			for (int childIndex = 0; childIndex < childCount; childIndex++)
			{
				GameObject.Destroy(m_contentsTransform.GetChild(childIndex).gameObject);
			}

			m_rewards.Clear();

			//setup headline
			int floor = data.m_id.Contains("LootBoxRestorationFloor") ? LootBoxService.currentHighestFloor : 0;
			// The branches are checked in order, and each one enables exactly one chest image and
			// sets the matching title key. For example, an id containing
			// "LootBoxRestorationFloorOne" with a highest floor of 4 matches floor > 3 first and
			// shows the FloorAbove art.
			if(data.m_id.Contains(k_keyKeys))
            {
				m_lootBoxImageTimed.SetActive(false);
				m_lootBoxImageKeys.SetActive(true);
				m_lootBoxImagePremium.SetActive(false);
				m_lootBoxImageFloorOne.SetActive(false);
				m_lootBoxImageFloorTwo.SetActive(false);
				m_lootBoxImageFloorThree.SetActive(false);
				m_lootBoxImageFloorAbove.SetActive(false);
				m_textTitleScript.m_textKey = "LootBoxKeyTitle";
				m_textTitleScript.Refresh();
			}
			else if(data.m_id.Contains(k_keyPremium))
            {
				m_lootBoxImageTimed.SetActive(false);
				m_lootBoxImageKeys.SetActive(false);
				m_lootBoxImagePremium.SetActive(true);
				m_lootBoxImageFloorOne.SetActive(false);
				m_lootBoxImageFloorTwo.SetActive(false);
				m_lootBoxImageFloorThree.SetActive(false);
				m_lootBoxImageFloorAbove.SetActive(false);
				m_textTitleScript.m_textKey = "LootBoxGemTitle";
				m_textTitleScript.Refresh();
			}
			else if(floor > 3)
            {
				m_lootBoxImageTimed.SetActive(false);
				m_lootBoxImageKeys.SetActive(false);
				m_lootBoxImagePremium.SetActive(false);
				m_lootBoxImageFloorOne.SetActive(false);
				m_lootBoxImageFloorTwo.SetActive(false);
				m_lootBoxImageFloorThree.SetActive(false);
				m_lootBoxImageFloorAbove.SetActive(true);
				m_textTitleScript.m_textKey = "LootBoxFloorAboveTitle";
				m_textTitleScript.Refresh();
			}
			else if(floor == 1 || data.m_id.Contains("LootBoxRestorationFloorOne"))
            {
				m_lootBoxImageTimed.SetActive(false);
				m_lootBoxImageKeys.SetActive(false);
				m_lootBoxImagePremium.SetActive(false);
				m_lootBoxImageFloorOne.SetActive(true);
				m_lootBoxImageFloorTwo.SetActive(false);
				m_lootBoxImageFloorThree.SetActive(false);
				m_lootBoxImageFloorAbove.SetActive(false);
				m_textTitleScript.m_textKey = "LootBoxFloorOneTitle";
				m_textTitleScript.Refresh();
			}
			else if(floor == 2)
            {
				m_lootBoxImageTimed.SetActive(false);
				m_lootBoxImageKeys.SetActive(false);
				m_lootBoxImagePremium.SetActive(false);
				m_lootBoxImageFloorOne.SetActive(false);
				m_lootBoxImageFloorTwo.SetActive(true);
				m_lootBoxImageFloorThree.SetActive(false);
				m_lootBoxImageFloorAbove.SetActive(false);
				m_textTitleScript.m_textKey = "LootBoxFloorTwoTitle";
				m_textTitleScript.Refresh();
			}
			else if(floor == 3)
            {
				m_lootBoxImageTimed.SetActive(false);
				m_lootBoxImageKeys.SetActive(false);
				m_lootBoxImagePremium.SetActive(false);
				m_lootBoxImageFloorOne.SetActive(false);
				m_lootBoxImageFloorTwo.SetActive(false);
				m_lootBoxImageFloorThree.SetActive(true);
				m_lootBoxImageFloorAbove.SetActive(false);
				m_textTitleScript.m_textKey = "LootBoxFloorThreeTitle";
				m_textTitleScript.Refresh();
			}
			else
			{
				m_lootBoxImageTimed.SetActive(true);
				m_lootBoxImageKeys.SetActive(false);
				m_lootBoxImagePremium.SetActive(false);
				m_lootBoxImageFloorOne.SetActive(false);
				m_lootBoxImageFloorTwo.SetActive(false);
				m_lootBoxImageFloorThree.SetActive(false);
				m_lootBoxImageFloorAbove.SetActive(false);
				m_textTitleScript.m_textKey = "LootBoxTimeTitle";
				m_textTitleScript.Refresh();
			}

			//setup item reward
			GameObject itemPrefabInstance = null;
			
			bool somethingWentWrong = false;
			// Character rewards go through GetCharacterAvailability, which may grant a different
			// character. If that returns null, the Premium prefab is shown instead and the flag is
			// raised.
			if(rewardItem.m_itemType.ToString() == "CharacterWendy" || rewardItem.m_itemType.ToString() == "CharacterPedro" || rewardItem.m_itemType.ToString() == "CharacterHank")
            {
				itemPrefabInstance = GetCharacterAvailability(rewardItem.m_itemType.ToString());

				if(itemPrefabInstance == null)
				{
					somethingWentWrong = true;
					itemPrefabInstance = ResourceUtils.LoadAndInstantiateGameObject(k_itemPrefabPaths[LootBoxData.LootBoxItem.Premium], m_contentsTransform);
				}
            }
            else
			{
				itemPrefabInstance = ResourceUtils.LoadAndInstantiateGameObject(k_itemPrefabPaths[rewardItem.m_itemType], m_contentsTransform);
			}
			
			// New instances start at zero scale; the active reward is set back to full scale at
			// the end of this method.
			itemPrefabInstance.transform.localScale = Vector3.zero;

			m_stringBuilder.Length = 0;
			// A count of 1 or less adds no number, so the text is empty unless the flag below
			// appends to it. For example, 5 Grind becomes "5 " followed by the sprite tag for its
			// IAP type.
			if (rewardItem.m_count > 1)
			{
				IAPType iapType = IAPData.LootBoxItemToIAP(rewardItem.m_itemType);

				// An IAP type with no sprite entry logs an error and leaves the text without a
				// count.
				if (!IAPData.k_iapTypeSprites.ContainsKey(iapType))
				{
					Debug.LogErrorFormat("Unhandled iap type: {0}", iapType);
				}
				else
				{
					if (iapType == IAPType.InfiniteEnergy)
					{
						// InfiniteEnergy shows its count as formatted time followed by an infinity
						// sign rather than as a plain number.
						m_stringBuilder.Append(TimeUtils.GetFormattedTimeTrimmed(rewardItem.m_count, 48));
						m_stringBuilder.Append(" ");
						m_stringBuilder.Append("∞");
					}
					else
					{
						m_stringBuilder.Append(rewardItem.m_count);
					}
					m_stringBuilder.Append(" ");
					TextUtils.AppendSprite(m_stringBuilder, "UI", IAPData.k_iapTypeSprites[iapType]);
				}
			}
			if (somethingWentWrong)
			{
				m_stringBuilder.Append(10);
			}

			// m_lootBoxItem keeps the requested type even when GetCharacterAvailability
			// substituted another character or the Premium fallback was used.
			RewardData reward = new RewardData
			{
				m_rewardItem = itemPrefabInstance, 
				m_lootBoxItem = rewardItem.m_itemType,
				m_count = rewardItem.m_count,
				m_displayText = m_stringBuilder.ToString()
			};
			m_rewards.Add(reward);

			// Shows the first reward right away, so it is visible as soon as the box is opened.
			m_rewardIndex = 0;
			m_activeReward = m_rewards[m_rewardIndex];
			
			m_textContents.text = m_activeReward.m_displayText;
			m_activeReward.m_rewardItem.SetActive(true);
			m_activeReward.m_rewardItem.transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Grants and spawns a character the account does not yet hold, starting with the requested
		/// one. "Held" means CanAfford(name, 1) is true; a character that is not held gets a
		/// deposit of 1, and its prefab is instantiated under the contents transform. Fallback
		/// order: Hank, then Wendy, then Pedro; Wendy, then Hank, then Pedro; Pedro, then Wendy,
		/// then Hank. If all three are held, or the string matches none of them, it returns null
		/// and deposits nothing.
		/// </summary>
		private GameObject GetCharacterAvailability(string unlockedChar)
        {
			if(unlockedChar == "CharacterHank")
            {
				Debug.Log("HANK FIRST");
				if(!m_bankAccount.CanAfford(PlayerType.Hank.ToString(), 1))
				{
					Debug.Log("HANK SECOND");
					m_bankAccount.Deposit(PlayerType.Hank.ToString(), 1);

					return ResourceUtils.LoadAndInstantiateGameObject(k_itemPrefabPaths[LootBoxData.LootBoxItem.CharacterHank], m_contentsTransform);
				}
                else if(!m_bankAccount.CanAfford(PlayerType.Wendy.ToString(), 1)) 
                {
					Debug.Log("WENDY SECOND");
					m_bankAccount.Deposit(PlayerType.Wendy.ToString(), 1);

					return ResourceUtils.LoadAndInstantiateGameObject(k_itemPrefabPaths[LootBoxData.LootBoxItem.CharacterWendy], m_contentsTransform);
				}
                else if(!m_bankAccount.CanAfford(PlayerType.Pedro.ToString(), 1))
                {
					Debug.Log("PEDRO SECOND");
					m_bankAccount.Deposit(PlayerType.Pedro.ToString(), 1);

					return ResourceUtils.LoadAndInstantiateGameObject(k_itemPrefabPaths[LootBoxData.LootBoxItem.CharacterPedro], m_contentsTransform);
				}
			}
			if(unlockedChar == "CharacterWendy")
            {
				Debug.Log("WENDY FIRST");
				if (!m_bankAccount.CanAfford(PlayerType.Wendy.ToString(), 1))
				{
					Debug.Log("WENDY SECOND");
					m_bankAccount.Deposit(PlayerType.Wendy.ToString(), 1);

					return ResourceUtils.LoadAndInstantiateGameObject(k_itemPrefabPaths[LootBoxData.LootBoxItem.CharacterWendy], m_contentsTransform);
				}
				else if (!m_bankAccount.CanAfford(PlayerType.Hank.ToString(), 1))
				{
					Debug.Log("HANK SECOND");
					m_bankAccount.Deposit(PlayerType.Hank.ToString(), 1);

					return ResourceUtils.LoadAndInstantiateGameObject(k_itemPrefabPaths[LootBoxData.LootBoxItem.CharacterHank], m_contentsTransform);
				}
				else if (!m_bankAccount.CanAfford(PlayerType.Pedro.ToString(), 1))
				{
					Debug.Log("PEDRO SECOND");
					m_bankAccount.Deposit(PlayerType.Pedro.ToString(), 1);

					return ResourceUtils.LoadAndInstantiateGameObject(k_itemPrefabPaths[LootBoxData.LootBoxItem.CharacterPedro], m_contentsTransform);
				}
			}
			if(unlockedChar == "CharacterPedro")
            {
				Debug.Log("PEDRO FIRST");
				if (!m_bankAccount.CanAfford(PlayerType.Pedro.ToString(), 1))
				{
					Debug.Log("PEDRO SECOND");
					m_bankAccount.Deposit(PlayerType.Pedro.ToString(), 1);

					return ResourceUtils.LoadAndInstantiateGameObject(k_itemPrefabPaths[LootBoxData.LootBoxItem.CharacterPedro], m_contentsTransform);
				}
				// The previous branch returns, so this plain if acts the same as the else-if
				// chains in the other branches.
				if (!m_bankAccount.CanAfford(PlayerType.Wendy.ToString(), 1))
				{
					Debug.Log("WENDY SECOND");
					m_bankAccount.Deposit(PlayerType.Wendy.ToString(), 1);

					return ResourceUtils.LoadAndInstantiateGameObject(k_itemPrefabPaths[LootBoxData.LootBoxItem.CharacterWendy], m_contentsTransform);
				}
				else if (!m_bankAccount.CanAfford(PlayerType.Hank.ToString(), 1))
				{
					Debug.Log("HANK SECOND");
					m_bankAccount.Deposit(PlayerType.Hank.ToString(), 1);

					return ResourceUtils.LoadAndInstantiateGameObject(k_itemPrefabPaths[LootBoxData.LootBoxItem.CharacterHank], m_contentsTransform);
				}
			}

			return null;
		}

		public void Confirm()
		{
			// Taps during the shrink tween are dropped, so one tap cannot skip past several
			// rewards.
			if (!m_ceremonyPlaying)
			{
				m_audioService.Play2DSound("ButtonSelect_Positive");
				DisplayNextReward();
			}
		}

		/// <summary>
		/// Logs a uiInteraction analytics event with fixed mission and UI parameters, then switches
		/// the state component to Open and plays the award sound and open particles. The state
		/// change is what makes later back presses call Confirm.
		/// </summary>
		public void OpenBox()
		{
			m_analyticsService.LogParameter("missionID", "NA");
			m_analyticsService.LogParameter("missionName", "hotelOverview");
			m_analyticsService.LogParameter("missionType", "regular");
			m_analyticsService.LogParameter("UIAction", "click");
			string uiName = "open";
			m_analyticsService.LogParameter("UIName", uiName);
			// Builds "lootBox_open".
			string location = "lootBox" + "_" + uiName;
			m_analyticsService.LogParameter("UILocation", location);
			m_analyticsService.LogParameter("UIType", "button");
			m_analyticsService.LogEvent("uiInteraction");

			m_audioService.Play2DSound("ButtonSelect_Positive");
			m_stateComponent.SetState(k_openState);
			m_audioService.Play2DSound("LootBoxItemAward");
			m_openParticles.Play();
		}

		/// <summary>
		/// Shrinks the current reward to zero with an InBack ease. On completion, it shows the next
		/// reward at full scale with particles and sound, or calls TriggerDismiss when none remain.
		/// Any earlier sequence is stopped first, so only one completion callback is pending at a
		/// time.
		/// </summary>
		private void DisplayNextReward()
		{
			TweenUtils.Stop(m_rewardSequence);
			m_rewardSequence = DOTween.Sequence();

			Tweener scaleTween = m_activeReward.m_rewardItem.transform.DOScale(0f, k_ceremonyDuration);
			scaleTween.SetEase(Ease.InBack);
			m_rewardSequence.Append(scaleTween);

			m_rewardSequence.OnComplete(() =>
			{
				m_ceremonyPlaying = false;

				m_rewardIndex++;
				if (m_rewardIndex < m_rewards.Count)
				{
					m_activeReward = m_rewards[m_rewardIndex];
			
					m_textContents.text = m_activeReward.m_displayText;
					m_activeReward.m_rewardItem.SetActive(true);
					m_activeReward.m_rewardItem.transform.localScale = Vector3.one;
					m_openParticles.Play();
					m_audioService.Play2DSound("LootBoxItemAward");
				}
				else
				{
					TriggerDismiss();
				}
			});
			// Set after the sequence is built; the OnComplete callback clears it.
			m_ceremonyPlaying = true;
		}

		private void PlayBreathingTween()
		{
			TweenUtils.Stop(m_tapBreathTween);
			
			m_textTapToOpen.transform.localScale = Vector3.one;
			// Scales the prompt from 1 to 1.1 over half a second, and the infinite Yoyo loop makes
			// it pulse back and forth. Resetting the scale first keeps the pulse from starting at
			// a leftover size.
			m_tapBreathTween = m_textTapToOpen.transform.DOScale(k_breatheScale, k_breatheDuration);
			
			m_tapBreathTween.SetEase(Ease.OutSine);
			m_tapBreathTween.SetLoops(-1, LoopType.Yoyo);
		}

		private void SendRewards()
		{
			// Moves the position from the contents' pivot by half its size, for example 200 by 100
			// units gives (-100, -50), and flattens Z so the ceremony runs in 2D.
			Vector3 worldPosition = m_contentsTransform.position;
			RectTransform rt = m_contentsTransform as RectTransform;
			//offset from pivot point
			worldPosition.x -= rt.sizeDelta.x * .5f;
			worldPosition.y -= rt.sizeDelta.y * .5f;
			//all positions should be 2D from now on
			worldPosition.z = k_localZ;

			for (int i = 0; i < m_rewards.Count; i++)
			{
				LootBoxData.LootBoxItem item = m_rewards[i].m_lootBoxItem;
				// Only Energy, Grind and Premium get a fly-out ceremony here; characters, keys,
				// boosts and InfiniteEnergy are skipped.
				if (item == LootBoxData.LootBoxItem.Energy || item == LootBoxData.LootBoxItem.Grind || item == LootBoxData.LootBoxItem.Premium)
				{
				
					m_rewardsService.PlayRewardCeremony(item, m_rewards[i].m_count, worldPosition);
				}
			}
		}

		protected override void OnBackButtonPressed()
		{
			// Back presses are ignored until the dialog is fully revealed. After that, the first
			// press opens the box and later ones act as Confirm.
			if (!IsRevealed())
			{
				return;
			}

			if (m_stateComponent.GetCurrentState() != k_openState)
			{
				OpenBox();
			}
			else
			{
				Confirm();
			}
		}
	}
}
