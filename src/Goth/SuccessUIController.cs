/*
 * LevelUIController.Initialise builds this controller on the success view, and
 * TriggerSuccessCeremony starts it. That call reads the level's bank balances, progression data
 * and time into the properties, refreshes the view, and records the result. It then asks the view
 * to highlight the focus target and reveals the results when the highlight finishes. Retry and
 * quit from the view go out through OnLevelRetry and OnLevelQuit.
 */
namespace Goth
{
    using System;
    using UnityEngine;
    using CoreFramework;

    /// <summary>
    /// Gathers end-of-level results into read-only properties, records them, and drives the success
    /// view's ceremony.
    /// </summary>
    public sealed class SuccessUIController : Entity
    {
        public event Action OnLevelQuit;
        public event Action OnLevelRetry;

        private SuccessUIView         m_view;
        private ObjectivesService     m_objectivesService;
        private NotificationService   m_notificationService;
        private LevelUIController     m_levelUIController;

        public bool m_highscore { get; private set; }
        public bool m_wolfpupInLevel { get; private set; }
        public bool m_wolfpupCollected { get; private set; }
        public int  m_score { get; private set; }
        public float m_levelTime { get; private set; }
        public int  m_shrunkenHeads { get; private set; }
        public int  m_grindCollected { get; private set; }

        // For initialisation
        public SuccessUIController(LocalDirector localDirector, SuccessUIView view, LevelUIController levelUIController) : base(localDirector)
        {
            m_view = view;
            m_objectivesService = localDirector.GetService<ObjectivesService>();
            m_notificationService = GlobalDirector.Service<NotificationService>();
            m_levelUIController = levelUIController;
        }

        /// <summary>
        /// GatherData must come first. It compares against the stored high score before
        /// RecordResult runs, and it refreshes the view whose NumStars RecordResult reads.
        /// </summary>
        public void TriggerSuccessCeremony(LocalDirector localDirector, int levelNumber, Func<Vector2> getFocusTarget)
        {
            GatherData(localDirector, levelNumber);
            RecordResult(levelNumber);
            m_view.TriggerHighlight(getFocusTarget, () => { TriggerReveal(); });
        }

        public void TriggerLevelRetry()
        {
            OnLevelRetry.SafeInvoke();
        }

        public void TriggerLevelQuit()
        {
            OnLevelQuit.SafeInvoke();
        }

        // private methods

        private void GatherData(LocalDirector localDirector, int levelNumber)
        {
            // All level results except the time are read from "LevelAccount" balances.
            BankAccount account = GlobalDirector.Service<BankService>().GetAccount("LevelAccount");

            m_score = account.GetBalance("Score");

            ProgressionService progression = GlobalDirector.Service<ProgressionService>();
            // A level with no stored entry counts as a high score. Otherwise the score must beat
            // the stored one strictly, so 500 against a stored 500 is not a high score.
            m_highscore = true;

            if (progression.ProgressionData.m_levelData.ContainsKey(levelNumber))
            {
                int currentHighScore = progression.ProgressionData.m_levelData[levelNumber].m_score;
                m_highscore = m_score > currentHighScore;
            }
                       
            LevelContentData contentData = progression.LevelContentsTable.GetData(levelNumber);
            m_wolfpupInLevel = contentData.m_uniqueCollectible;

            int wolfPupCollected = account.GetBalance("WolfPup");
            // Only a balance of exactly 1 counts as collected.
            m_wolfpupCollected = wolfPupCollected == 1;

            LevelTimeService timeService = localDirector.GetService<LevelTimeService>();
            m_levelTime = timeService.GetCurrentTime();

            m_shrunkenHeads = account.GetBalance("ShrunkenHead");

            m_grindCollected = account.GetBalance("Grind");

            m_view.Refresh(this, m_objectivesService.GetObjectives(), levelNumber);
        }

        /// <summary>
        /// Keeps the level's result with the stars that the ceremony shows, and moves the grind
        /// collected to the player's bank.
        /// </summary>
        private void RecordResult(int levelNumber)
        {
            GlobalDirector.Service<ProgressionService>().RecordLevelResult(levelNumber, m_score, m_view.NumStars, m_wolfpupCollected);

            BankService bankService = GlobalDirector.Service<BankService>();
            bankService.GetAccount("LevelAccount").Withdraw("Grind", m_grindCollected);
            bankService.GetAccount("DefaultPlayerBank").Deposit("Grind", m_grindCollected);
        }

        /// <summary>
        /// Runs when the view's highlight finishes. It hides the vignette before the view reveals
        /// and starts its main ceremony.
        /// </summary>
        private void TriggerReveal()
        {
            if (m_levelUIController != null)
            {
                m_levelUIController.SetVignetteActive(false);
            }

            m_view.TriggerReveal();
            m_view.TriggerMainCeremony();

            m_notificationService.PostNotification(16);
        }
    }
}
