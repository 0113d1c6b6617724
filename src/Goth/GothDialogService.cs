using System;
using System.Collections.Generic;
using CoreFramework;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Pushes the game's dialogs. Each dialog is made from its prefab under "Prefabs/Dialogs/" the
	/// first time it is pushed and is reused after that.
	/// </summary>
	public sealed class GothDialogService : DialogService
	{
		private const string k_prefabPathLootBox = "Prefabs/Dialogs/LootBoxDialog";
		private const string k_prefabPathSettings = "Prefabs/Dialogs/SettingsDialog";
		private const string k_prefabPathSpecialOffer = "Prefabs/Dialogs/SpecialOfferDialog";
		private const string k_prefabPathToolTip = "Prefabs/Dialogs/ToolTipDialog";
		private const string k_prefabPathZoneUnlock = "Prefabs/Dialogs/ZoneUnlockDialog";
		private const string k_prefabPathWrongCharacter = "Prefabs/Dialogs/WrongCharacterDialog";

		private readonly Dictionary<string, DialogView> m_dialogs = new Dictionary<string, DialogView>();

		/// <summary>
		/// The audio service that the dialogs play through, set once the audio banks are loaded.
		/// </summary>
		public GothAudioService AudioService { get; private set; }

		public void InitialiseAudio()
		{
			AudioService = GlobalDirector.Service<AudioService>() as GothAudioService;
		}

		/// <summary>
		/// onDismiss runs once the dialog has closed.
		/// </summary>
		public LootBoxDialog PushLootBoxDialog(LootBoxData data, LootBoxContentsData item, Action onDismiss = null)
		{
			LootBoxDialog dialog = GetDialog<LootBoxDialog>(k_prefabPathLootBox);
			dialog.Initialise(data, item);
			PushDialog(dialog, onDismiss);
			return dialog;
		}

		public void PushSettingsDialog()
		{
			PushDialog(GetDialog<GothDialogView>(k_prefabPathSettings));
		}

		/// <summary>
		/// The caller fills in the title, picture, items and cost; levelSelectUI is the level select
		/// view to return to the loot box list when the dialog was opened from it.
		/// </summary>
		public SpecialOfferDialog PushSpecialOfferDialog(LevelSelectUIView levelSelectUI, bool isForLootboxStore)
		{
			SpecialOfferDialog dialog = GetDialog<SpecialOfferDialog>(k_prefabPathSpecialOffer);
			dialog.m_levelSelectUI = levelSelectUI;
			dialog.m_isForLootboxStore = isForLootboxStore;
			PushDialog(dialog);
			return dialog;
		}

		/// <summary>
		/// Set up after the push, so that the tooltip is visible and can start its auto dismiss.
		/// </summary>
		public ToolTipDialog PushToolTipDialog(ToolTip toolTip)
		{
			ToolTipDialog dialog = GetDialog<ToolTipDialog>(k_prefabPathToolTip);
			PushDialog(dialog);
			dialog.SetupToolTipDialog(toolTip);
			return dialog;
		}

		public ZoneUnlockDialog PushZoneUnlockDialog(string title, string body, int zoneNumber, Action confirmAction = null)
		{
			ZoneUnlockDialog dialog = GetDialog<ZoneUnlockDialog>(k_prefabPathZoneUnlock);
			dialog.Refresh(title, body, zoneNumber, confirmAction);
			PushDialog(dialog);
			return dialog;
		}

		public WrongCharacterDialog PushWrongCharacterDialog(PlayerType playerType)
		{
			WrongCharacterDialog dialog = GetDialog<WrongCharacterDialog>(k_prefabPathWrongCharacter);
			dialog.Refresh(playerType);
			PushDialog(dialog);
			return dialog;
		}

		private T GetDialog<T>(string prefabPath) where T : DialogView
		{
			DialogView dialog;
			if (!m_dialogs.TryGetValue(prefabPath, out dialog) || dialog == null)
			{
				GameObject dialogObject = ResourceUtils.LoadAndInstantiateGameObject(prefabPath, DialogContainer);
				dialog = dialogObject.GetComponent<T>();
				dialog.Initialise(this);
				dialogObject.SetActive(false);
				m_dialogs[prefabPath] = dialog;
			}
			return (T)dialog;
		}
	}
}
