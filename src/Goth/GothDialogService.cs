using System;
using CoreFramework;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Pushes the game's dialogs. Each push makes the dialog afresh from its prefab under
	/// "Prefabs/Dialogs/", and the dialog is destroyed once it has closed, so handlers that a caller
	/// adds to one dialog never reach a later one.
	/// </summary>
	public sealed class GothDialogService : DialogService
	{
		private const string k_prefabPathLootBox = "Prefabs/Dialogs/LootBoxDialog";
		private const string k_prefabPathSettings = "Prefabs/Dialogs/SettingsDialog";
		private const string k_prefabPathSpecialOffer = "Prefabs/Dialogs/SpecialOfferDialog";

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
			PushDialog(dialog, Closed(dialog, onDismiss));
			return dialog;
		}

		public void PushSettingsDialog()
		{
			GothDialogView dialog = GetDialog<GothDialogView>(k_prefabPathSettings);
			PushDialog(dialog, Closed(dialog, null));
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
			PushDialog(dialog, Closed(dialog, null));
			return dialog;
		}

		private T GetDialog<T>(string prefabPath) where T : DialogView
		{
			GameObject dialogObject = ResourceUtils.LoadAndInstantiateGameObject(prefabPath, DialogContainer);
			T dialog = dialogObject.GetComponent<T>();
			dialog.Initialise(this);
			dialogObject.SetActive(false);
			return dialog;
		}

		private static Action Closed(DialogView dialog, Action onDismiss)
		{
			return () =>
			{
				UnityEngine.Object.Destroy(dialog.gameObject);
				onDismiss.SafeInvoke();
			};
		}
	}
}
