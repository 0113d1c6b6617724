using System;
using System.IO;
using System.Text;

using CoreFramework;
using CoreFramework.Json;
using TabTale;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

namespace Goth.Tests {
    public class StartTests {
        public StartTests() {
            TestScene.Reset();
        }

        static BankAccount PlayerBank() {
            // The player's currencies, such as Grind, Premium, Energy and LootBoxKey, live in this
            // account.
            return GlobalDirector.Service<BankService>().GetAccount("DefaultPlayerBank");
        }

        static void Quit(GothGlobalDirector director) {
            // Destroying the director stands in for quitting: the saves are written and the
            // services are unregistered.
            UnityEngine.Object.DestroyImmediate(director.gameObject);
        }

        [Fact]
        public void StartReachesInitialisedWithItsServicesBanksPsdkAndSaveData() {
            TestScene.StartGame();
            Assert.Contains("Setup", PsdkLog.calls);

            // The save data is loaded: a new player's defaults, saved for the next start.
            Assert.Equal(500, PlayerBank().GetBalance("Grind"));
            Assert.True(FileSystem.DoesFileExist("BankData.json", FileSystem.Location.Persistent));
            Assert.True(FileSystem.DoesFileExist("HotelData.json", FileSystem.Location.Persistent));

            // A text with no entry shows its key.
            Assert.Equal("NoSuchKey", GlobalDirector.Service<LocalisationService>().GetLocalisedText("Game", "NoSuchKey"));
        }

        [Fact]
        public void SaveIsWrittenEncryptedAtQuitAndLoadedBackOnTheNextStart() {
            GothGlobalDirector director = TestScene.StartGame();
            PlayerBank().Deposit("Grind", 25);
            // The second argument does not clear the flag, since after the reload it reads as
            // encountered.
            GlobalDirector.Service<FirstEncounterService>().SetEncountered("TutorialHotel1", false);
            Quit(director);

            Assert.Null(GlobalDirector.Service<BankService>());
            byte[] saved = File.ReadAllBytes(FileSystem.GetFullPath("BankData.json", FileSystem.Location.Persistent));
            // The account name is missing from the raw bytes, so the file is encrypted. Reading
            // with decryption finds it.
            Assert.DoesNotContain("DefaultPlayerBank", Encoding.UTF8.GetString(saved));
            Assert.Contains("DefaultPlayerBank", FileSystem.ReadText("BankData.json", FileSystem.Location.Persistent, true));

            TestScene.StartGame();
            // The new player's 500 plus the deposit of 25.
            Assert.Equal(525, PlayerBank().GetBalance("Grind"));
            Assert.True(GlobalDirector.Service<FirstEncounterService>().IsEncountered("TutorialHotel1"));
        }

        [Fact]
        public void ASavableWithNoSaveFileTakesItsDefaultDataWhileTheOthersLoad() {
            GothGlobalDirector director = TestScene.StartGame();
            PlayerBank().Withdraw("Premium", 20);
            GlobalDirector.Service<FirstEncounterService>().SetEncountered("TutorialHotel1");
            Quit(director);
            // Only this one savable loses its file. The bank file is still there.
            File.Delete(FileSystem.GetFullPath("FirstEncounterData.json", FileSystem.Location.Persistent));

            TestScene.StartGame();
            // The withdrawal survived, so the bank loaded even though another file was missing.
            Assert.Equal(0, PlayerBank().GetBalance("Premium"));
            Assert.False(GlobalDirector.Service<FirstEncounterService>().IsEncountered("TutorialHotel1"));
            // The default data is saved again at once.
            Assert.True(FileSystem.DoesFileExist("FirstEncounterData.json", FileSystem.Location.Persistent));
        }

        [Fact]
        public void PauseWritesTheSavesThatWaitForTheNextUpdate() {
            TestScene.StartGame();
            PlayerBank().Deposit("LootBoxKey", 3);
            // A deposit only marks the save. The write waits for the next update.
            Assert.DoesNotContain("LootBoxKey", FileSystem.ReadText("BankData.json", FileSystem.Location.Persistent, true));

            // Pausing writes the pending saves at once.
            Engine.Pause(true);
            Assert.Contains("LootBoxKey", FileSystem.ReadText("BankData.json", FileSystem.Location.Persistent, true));
        }

        [Fact]
        public void EnergyRefillsForTheTimeSpentAwayUpToItsMaximum() {
            // NextRefresh lies 1250 s in the past. The start should grant three refills (1 → 4,
            // under the max of 5) and leave the next one 540–550 s away.
            DateTime lastRefresh = DateTime.UtcNow.AddSeconds(-1250);
            FileSystem.WriteText("EnergyData.json", JsonWrapper.Serialize(new JsonDictionary {
                { "NextRefresh", lastRefresh.ToString("o") },
                { "InfiniteEnergyEnd", DateTime.MinValue.ToString("o") }
            }), FileSystem.Location.Persistent, true);
            FileSystem.WriteText("BankData.json", "{\"DefaultPlayerBank\": {\"Energy\": {\"Value\": 1, \"MaxValue\": 5}}}", FileSystem.Location.Persistent, true);

            TestScene.StartGame();
            // The refill is applied on the first update after start.
            TestScene.Frames(1);
            EnergyService energy = GlobalDirector.Service<EnergyService>();
            Assert.Equal(4, energy.m_bankAccount.GetBalance("Energy"));
            Assert.InRange(energy.GetNextRefreshTime().TotalSeconds, 540, 550);

            // Once full, no refill is pending.
            energy.SetInfiniteEnergyEnd(60);
            TestScene.Frames(1);
            Assert.Equal(TimeSpan.Zero, energy.GetNextRefreshTime());
        }

        [Fact]
        public void RateUsIsShownOnceWhenSatisfactionFirstReachesItsThreshold() {
            TestScene.StartGame();
            RateService rate = GlobalDirector.Service<RateService>();
            LocationManager psdkLocations = PSDKMgr.Instance.GetLocationManager();
            // The interstitial is shown only at a ready location.
            psdkLocations.readyLocations.Add("rateUs");
            rate.AddLargeSatisfaction();
            for (int i = 0; i < 4; ++i) {
                rate.AddSmallSatisfaction();
            }
            Assert.DoesNotContain("ShowInterstitial:rateUs", PsdkLog.calls);
            // One large and five small satisfactions reach the threshold. The large one after it
            // must not show the prompt again.
            rate.AddSmallSatisfaction();
            rate.AddLargeSatisfaction();
            Assert.Single(PsdkLog.calls, "ShowInterstitial:rateUs");
        }
    }
}
