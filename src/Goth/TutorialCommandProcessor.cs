/*
 * Executes tutorial commands and keeps at most one command waiting. ExecuteCommandInternal returns
 * true when a command is done at once and false when it must wait. A waiting command is later
 * passed to OnCommandExecuted, either when its notification arrives or when TutorialService
 * reports that its index is ready. Initialise must run before any command is executed, because it
 * fetches both services and subscribes to that event.
 */
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Runs the tutorial's commands: PostNotification (Value: the id, Parameters: its data),
	/// WaitForNotification (Value: the id), WaitForReadyToContinue (Value: the tutorial index, until
	/// TutorialService.SetReadyToContinueTutorial) and CompleteTutorial.
	/// </summary>
	public class TutorialCommandProcessor : CommandProcessor
	{
		private const string k_commandPostNotification = "PostNotification";
		/// <summary>
		/// Internal so that TutorialService can find a tutorial's first wait command by this type.
		/// </summary>
		internal const string k_commandWaitForNotification = "WaitForNotification";
		private const string k_commandWaitForReadyToContinue = "WaitForReadyToContinue";
		private const string k_commandCompleteTutorial = "CompleteTutorial";

		private NotificationService m_notificationService;
		private TutorialService m_tutorialService;
		private Command m_waitingCommand = null;

		public override void Initialise()
		{
			m_notificationService = GlobalDirector.Service<NotificationService>();
			m_tutorialService = GlobalDirector.Service<TutorialService>();
			m_tutorialService.OnReadyToContinueTutorial += OnReadyToContinueTutorial;
		}

		protected override bool ExecuteCommandInternal(Command command)
		{
			switch (command.m_type)
			{
				case k_commandPostNotification:
					m_notificationService.PostNotification((uint) command.m_value.AsInt(), null, command.m_parameters);
					return true;
				case k_commandWaitForNotification:
					// Stored before subscribing, because OnNotification reads this command's value
					// to remove the observer.
					m_waitingCommand = command;
					m_notificationService.AddObserver((uint) command.m_value.AsInt(), OnNotification);
					return false;
				case k_commandWaitForReadyToContinue:
					// If the tutorial was already marked ready, the command finishes now instead
					// of waiting for an event that has already fired.
					if (m_tutorialService.IsReadyToContinueTutorial(command.m_value.AsInt()))
					{
						return true;
					}
					m_waitingCommand = command;
					return false;
				case k_commandCompleteTutorial:
					m_tutorialService.CompleteActiveTutorial();
					return true;
				default:
					Debug.LogErrorFormat("Unknown tutorial command: {0}", command.m_type);
					// An unknown type is logged and counted as done, so the queue still moves on.
					return true;
			}
		}

		private void OnNotification(Notification notification)
		{
			m_notificationService.RemoveObserver((uint) m_waitingCommand.m_value.AsInt(), OnNotification);
			FinishWaitingCommand();
		}

		private void OnReadyToContinueTutorial(int tutorialID)
		{
			if (m_waitingCommand != null && m_waitingCommand.m_type == k_commandWaitForReadyToContinue && m_waitingCommand.m_value.AsInt() == tutorialID)
			{
				FinishWaitingCommand();
			}
		}

		private void FinishWaitingCommand()
		{
			Command command = m_waitingCommand;
			// Cleared before OnCommandExecuted, so that if that call starts a new waiting command,
			// the new one is not overwritten with null afterwards.
			m_waitingCommand = null;
			OnCommandExecuted(command);
		}
	}
}
