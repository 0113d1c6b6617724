/*
 * Tests HotelDataService on the default hotel data. The tests cover the save round trip across an
 * engine restart, the renovation timer and how it grows with unique renovations, rush prices, the
 * reminders scheduled on pause, room colours and decor prefabs, and how an older room save loads.
 * Hotel starts the game and returns the service that each test then works on. Room builds a room
 * view against its own floor view, so calls that take a view, such as SetRenovating, run without
 * the hotel scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CoreFramework;
using CoreFramework.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Goth.Tests {
    public class HotelDataTests {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts from TestScene.Reset.
        /// </summary>
        public HotelDataTests() {
            TestScene.Reset();
        }

        /// <summary>
        /// The device's notifications, as the pause hands them over.
        /// </summary>
        class Reminders : ILocalNotificationsService {
            public List<string> m_messages = new List<string>();
            /// <summary>
            /// Cancelling empties the list, so it holds only what was scheduled since the last
            /// cancel. The time is dropped, so tests can check only the messages and their order.
            /// </summary>
            public void CancelAllNotifications() { m_messages.Clear(); }
            public void ScheduleNotification(DateTime time, string message) { m_messages.Add(message); }
        }

        /// <summary>
        /// Called again after Engine.Reset, this returns the rebuilt service, whose data was read
        /// back from the save.
        /// </summary>
        static HotelDataService Hotel() {
            TestScene.StartGame();
            return GlobalDirector.Service<HotelDataService>();
        }

        /// <summary>
        /// A room of an unlocked floor, built from the room prefab as the hotel factory does.
        /// </summary>
        static HotelRoomView Room(HotelDataService hotel, int floor, int room) {
            // Floor numbers are one-based here, so floor 1 reads m_floors[0].
            HotelFloorData floorData = hotel.HotelData.m_floors[floor - 1];
            HotelFloorView floorView = new GameObject("Floor").AddComponent<HotelFloorView>();
            floorView.Initialise(floorData, floor, new List<HotelRoomView>());
            HotelRoomView view = ResourceUtils.LoadAndInstantiateGameObject("Prefabs/Hotel/HotelRoom").GetComponent<HotelRoomView>();
            // Each floor holds two room entries, so (room - 1) % 2 maps room 1 to entry 0 and room
            // 2 to entry 1. Room 3, the first room of floor 2, maps to entry 0 again.
            view.Initialise(null, null, floor, room, floorView, floorData.m_rooms[(room - 1) % 2], null, null, null);
            return view;
        }

        /// <summary>
        /// Orders the values left, middle, right, background, so that a whole layout compares in
        /// one assertion.
        /// </summary>
        static int[] Layout(HotelRoomData room) {
            return new[] { room.m_decorLeft, room.m_decorMiddle, room.m_decorRight, room.m_backgroundID };
        }

        [Fact]
        public void DefaultHotelSavesAndLoadsBackAfterARestart() {
            HotelDataService hotel = Hotel();
            HotelData data = hotel.HotelData;
            // The default hotel has three floors, two of them locked, so index 1 is the next floor
            // to unlock. The first floor's two rooms start with the layouts below, and no
            // renovation is running.
            Assert.Equal(3, hotel.GetNumFloors());
            Assert.Equal(2, hotel.GetNumLockedFloors());
            Assert.Equal(1, data.GetUnlockableFloorIndex());
            Assert.Equal(new[] { 0, 1, 2, 0 }, Layout(data.m_floors[0].m_rooms[0]));
            Assert.Equal(new[] { 2, 3, 0, 0 }, Layout(data.m_floors[0].m_rooms[1]));
            Assert.Null(data.m_renovationData);

            // Each field of room 2 gets a value that the asserts check again after the reload.
            HotelRoomData room = data.m_floors[0].m_rooms[1];
            room.m_decorLeft = 4;
            room.m_backgroundID = 2;
            room.m_stageTwo = 1;
            room.m_stageFour = 3;
            room.m_renovationStage = 2;
            room.m_lootBoxAvailable = 1;
            hotel.IncrementUniqueRenovations();
            data.m_previousNumStars = 7;
            // SetRenovating records floor 1, room 2, the DecorMiddle target and id 6 as the
            // running renovation.
            hotel.SetRenovating(Room(hotel, 1, 2), HotelSceneController.RenovationTarget.DecorMiddle, 6);
            // The whole serialised string is kept so the reload can be compared with it as one
            // string, not only field by field.
            string saved = JsonWrapper.Serialize(hotel.Serialize());
            TestScene.Frames(1);

            // Resetting the engine and starting again rebuilds the service, so the data below is
            // what was read back from the save.
            Engine.Reset();
            data = Hotel().HotelData;
            Assert.Equal(saved, JsonWrapper.Serialize(data.Serialize()));
            room = data.m_floors[0].m_rooms[1];
            // Left 4 and background 2 were set above; middle 3 and right 0 are room 2's defaults,
            // as asserted at the start.
            Assert.Equal(new[] { 4, 3, 0, 2 }, Layout(room));
            Assert.Equal(new[] { 2, 1, 3, 1 }, new[] { room.m_roomNumber, room.m_stageTwo, room.m_stageFour, room.m_lootBoxAvailable });
            Assert.Equal(new[] { 1, 7 }, new[] { data.m_numUniqueRenovations, data.m_previousNumStars });
            Assert.Equal(new[] { 1, 2, 6 }, new[] { data.m_renovationData.m_floor, data.m_renovationData.m_room, data.m_renovationData.m_targetID });
            Assert.Equal(HotelSceneController.RenovationTarget.DecorMiddle, data.m_renovationData.m_renovationTarget);
            // The third floor was never unlocked, so its rooms are still null after the reload.
            Assert.Null(data.m_floors[2].m_rooms);
        }

        [Fact]
        public void RenovationCountsDownSlowerWithEachUniqueRenovationAndFastForwardWithoutOneDoesNothing() {
            HotelDataService hotel = Hotel();
            // With no renovation running, fast-forward leaves none in progress.
            hotel.DebugFastForwardRenovation();
            Assert.False(hotel.RenovationInProgress());

            DateTime before = DateTime.UtcNow;
            hotel.SetRenovating(Room(hotel, 1, 1), HotelSceneController.RenovationTarget.Paint, 3);
            HotelRenovationData renovation = hotel.HotelData.m_renovationData;
            Assert.True(hotel.RenovationInProgress());
            Assert.InRange(renovation.m_timeStarted, before, DateTime.UtcNow);
            // With no unique renovations yet the duration is 60 seconds. The remaining time is
            // read from the clock, so it lies just under 60.
            Assert.Equal(TimeSpan.FromSeconds(60), hotel.GetRenovationDuration());
            Assert.InRange(hotel.GetRenovationTimeRemaining(), 59.0f, 60.0f);

            // The clock moves 20 seconds on.
            renovation.m_timeStarted -= TimeSpan.FromSeconds(20);
            Assert.InRange(hotel.GetRenovationTimeRemaining(), 39.0f, 40.0f);
            // One unique renovation lengthens the duration: 280 seconds left after 20 have passed
            // means 300 in all, against 60 before.
            hotel.IncrementUniqueRenovations();
            Assert.InRange(hotel.GetRenovationTimeRemaining(), 279.0f, 280.0f);
            // With one unique renovation already counted, these nine more make ten in total.
            for (int i = 0; i < 9; ++i) {
                hotel.IncrementUniqueRenovations();
            }
            Assert.Equal(TimeSpan.FromSeconds(14400), hotel.GetRenovationDuration());
        }

        [Fact]
        public void RushPriceFollowsTheSecondMinuteHourDayAndWeekRanges() {
            HotelDataService hotel = Hotel();
            // Each input falls in a different range: 0 seconds costs 0, 30 costs 1, 1830 costs 6,
            // 45000 costs 30 and 345600 costs 125.
            int[] seconds = { 0, 30, 1830, 45000, 345600 };
            int[] costs = seconds.Select(hotel.GetRenovationRushCost).ToArray();
            Assert.Equal(new[] { 0, 1, 6, 30, 125 }, costs);
        }

        [Fact]
        public void PauseSchedulesEnergyRenovationAndGiftReminders() {
            HotelDataService hotel = Hotel();
            Reminders reminders = new Reminders();
            // The service's notification field is replaced by Reminders, so the test reads what
            // each pause schedules.
            TestScene.Set(hotel, "m_localNotificationsService", reminders);
            Engine.Pause(true);
            // Straight after the start, a pause schedules no reminder at all.
            Assert.Empty(reminders.m_messages);

            // Energy drops below its start level, and room 1 gets all three decor items plus a
            // running paint renovation. Together these lead to the three messages asserted below.
            GlobalDirector.Service<EnergyService>().m_bankAccount.Withdraw("Energy", 2);
            HotelRoomData room = hotel.HotelData.m_floors[0].m_rooms[0];
            room.m_decorLeft = 4;
            room.m_decorMiddle = 6;
            room.m_decorRight = 5;
            hotel.SetRenovating(Room(hotel, 1, 1), HotelSceneController.RenovationTarget.Paint, 1);
            // Every floor that still has no rooms gets two default ones before the Hotel scene
            // loads.
            foreach (HotelFloorData floor in hotel.HotelData.m_floors.Where(f => f.m_rooms == null)) {
                floor.m_rooms = new List<HotelRoomData> { HotelRoomData.GetDefaultRoomData(5), HotelRoomData.GetDefaultRoomData(6) };
            }
            SceneManager.LoadScene("Hotel");
            TestScene.Frames(1);
            Engine.Pause(true);
            // The three reminders come in the order energy, renovation, gift.
            Assert.Equal(new[] { "Your energy is full. Time to play!", "Your renovation is complete!", "A gift is waiting in your hotel!" }, reminders.m_messages);
        }

        [Fact]
        public void RoomsTakeTheirPaintColoursAndDecorPrefabs() {
            HotelDataService hotel = Hotel();
            // With background 1, the room's first sprite takes (0.5, 0.1, 0.1) and the second
            // takes (0.3, 0.05, 0.05).
            hotel.HotelData.m_floors[0].m_rooms[1].m_backgroundID = 1;
            SpriteRenderer[] sprites = Room(hotel, 1, 2).GetComponentsInChildren<SpriteRenderer>();
            Assert.Equal(new Color(0.5f, 0.1f, 0.1f), sprites[0].color);
            Assert.Equal(new Color(0.3f, 0.05f, 0.05f), sprites[1].color);

            List<string> paths = hotel.DecorDataTable.GetAllPrefabPaths();
            // The decor table names 16 prefab paths, and each one must load from Resources.
            Assert.Equal(16, paths.Count);
            Assert.All(paths, path => Assert.NotNull(Resources.Load<GameObject>(path)));
        }

        [Fact]
        public void OlderSaveRoomDataLoadsWithDefaultsAndDefaultRoomsCycleTheStartingLayouts() {
            // Only the game is started; the room data below is deserialised on its own.
            TestScene.StartGame();
            // An older save's room has no loot box and stage keys.
            HotelRoomData loaded = new HotelRoomData();
            loaded.Deserialize(JsonWrapper.Parse("{\"RoomId\": 3, \"Background\": 2, \"DecorLeft\": 4, \"DecorMiddle\": 6, \"DecorRight\": 5, \"Completed\": true}"));
            Assert.Equal(new[] { 4, 6, 5, 2 }, Layout(loaded));
            // Keys missing from the JSON leave the loot box, stage four and renovation stage at 0.
            Assert.Equal(new[] { 0, 0, 0 }, new[] { loaded.m_lootBoxAvailable, loaded.m_stageFour, loaded.m_renovationStage });

            // Default rooms 1 to 6 are built. Rooms three apart share a layout and neighbouring
            // rooms differ, so the starting layouts repeat every three rooms.
            List<int[]> layouts = Enumerable.Range(1, 6).Select(n => Layout(HotelRoomData.GetDefaultRoomData(n))).ToList();
            for (int i = 0; i < 3; ++i) {
                Assert.Equal(layouts[i], layouts[i + 3]);
                Assert.NotEqual(layouts[i], layouts[i + 1]);
            }
        }
    }
}
