/*
 * Holds one hotel room's saved state: room number, background and three decor ids, completion, a
 * loot box value and renovation stage counters. It converts that state to and from a JSON
 * dictionary. Serialize writes twelve values under fixed keys and Deserialize reads the same keys
 * back, so the two key sets must stay matched. GetDefaultRoomData builds fresh rooms whose decor
 * comes from DecorData's starting layouts, cycling through them with a counter shared by all
 * calls.
 */
using CoreFramework;
using CoreFramework.Json;

namespace Goth
{
    public sealed class HotelRoomData : IMetaDataSerializable
    {
        private const string k_keyBackground = "Background";
        private const string k_keyDecorLeft  = "DecorLeft";
        private const string k_keyDecorMiddle = "DecorMiddle";
        private const string k_keyDecorRight  = "DecorRight";
        private const string k_keyCompleted  = "Completed";
        private const string k_keyRoomId     = "RoomId";
        private const string k_halfRenovated = "HalfRenovated";
        /// <summary>
        /// m_lootBoxAvailable is stored under this key, so saved data uses this name rather than
        /// the property's.
        /// </summary>
        private const string k_lootBoxAvailable = "LootBoxAlreadyOpen";
        private const string k_stageOne = "StageOne";
        private const string k_stageTwo = "StageTwo";
        private const string k_stageThree = "StageThree";
        private const string k_stageFour = "StageFour";
        private const string k_renovationStage = "RenovationStage";

        /// <summary>
        /// m_id is neither written by Serialize nor read by Deserialize, so it does not survive a
        /// save and load.
        /// </summary>
        public  string m_id              { get; set; }
        public  int    m_backgroundID    { get; set; }
        public  int    m_decorLeft       { get; set; }
        public  int    m_decorMiddle     { get; set; }
        public  int    m_decorRight      { get; set; }
        public  bool   m_completed       { get; set; }
        /// <summary>
        /// Only Deserialize and GetDefaultRoomData set the room number, and it is written under the
        /// RoomId key.
        /// </summary>
        public  int    m_roomNumber      { get; private set; }
        public  int    m_lootBoxAvailable { get; set; }
        public  int    m_stageOne { get; set; }
        public  int    m_stageTwo { get; set; }
        public  int    m_stageThree { get; set; }
        public  int    m_stageFour { get; set; }
        public  int    m_renovationStage { get; set; }

        public object Serialize()
        {
            return new JsonDictionary
            {
                [k_keyBackground] = m_backgroundID,
                [k_keyDecorLeft] = m_decorLeft,
                [k_keyDecorMiddle] = m_decorMiddle,
                [k_keyDecorRight] = m_decorRight,
                [k_keyCompleted] = m_completed,
                [k_keyRoomId] = m_roomNumber,
                [k_lootBoxAvailable] = m_lootBoxAvailable,
                [k_stageOne] = m_stageOne,
                [k_stageTwo] = m_stageTwo,
                [k_stageThree] = m_stageThree,
                [k_stageFour] = m_stageFour,
                [k_renovationStage] = m_renovationStage
            };
        }

        public void Deserialize( object data )
        {
            var roomData = JsonWrapper.AsDictionary( data );

            // These six values are read with GetValueOrAssert, so the data must contain every one
            // of their keys.
            m_roomNumber   = JsonWrapper.AsInt( JsonWrapper.GetValueOrAssert( roomData, k_keyRoomId ) );
            m_backgroundID = JsonWrapper.AsInt( JsonWrapper.GetValueOrAssert( roomData, k_keyBackground ) );
            m_decorLeft    = JsonWrapper.AsInt( JsonWrapper.GetValueOrAssert( roomData, k_keyDecorLeft ) );
            m_decorMiddle  = JsonWrapper.AsInt( JsonWrapper.GetValueOrAssert( roomData, k_keyDecorMiddle ) );
            m_decorRight   = JsonWrapper.AsInt( JsonWrapper.GetValueOrAssert( roomData, k_keyDecorRight ) );
            m_completed    = JsonWrapper.AsBool( JsonWrapper.GetValueOrAssert( roomData, k_keyCompleted ) );
            // The loot box and stage values fall back to 0 when their keys are absent, so data
            // written without them still loads.
            m_lootBoxAvailable = JsonWrapper.AsInt( JsonWrapper.GetValueOrDefault( roomData, k_lootBoxAvailable, 0 ) );
            m_renovationStage = JsonWrapper.AsInt( JsonWrapper.GetValueOrDefault( roomData, k_renovationStage, 0 ) );
            m_stageOne = JsonWrapper.AsInt( JsonWrapper.GetValueOrDefault( roomData, k_stageOne, 0 ) );
            m_stageTwo = JsonWrapper.AsInt( JsonWrapper.GetValueOrDefault( roomData, k_stageTwo, 0 ) );
            m_stageThree = JsonWrapper.AsInt( JsonWrapper.GetValueOrDefault( roomData, k_stageThree, 0 ) );
            m_stageFour = JsonWrapper.AsInt( JsonWrapper.GetValueOrDefault( roomData, k_stageFour, 0 ) );
        }

        /// <summary>
        /// Because this is static, the layout rotation is shared by every call in the process and
        /// is not saved with any room; it holds the index of the next layout to hand out.
        /// </summary>
        private static int lastUsedDecor = 0;

        /// <summary>
        /// Create new data instance with default layout
        /// </summary>
        public static HotelRoomData GetDefaultRoomData(int roomNumber)
        {
            HotelRoomData newRoomData = new HotelRoomData();

            // Example: with 3 layouts, calls return layouts 0, 1, 2, 0, 1, 2...
            if (lastUsedDecor <= (DecorData.startingRoomsDecor.Length - 1))
            {
                // Each startingRoomsDecor entry must hold at least three ids, read as left, middle
                // and right decor.
                newRoomData = new HotelRoomData
                {
                    m_roomNumber = roomNumber,
                    m_completed = false,
                    m_decorLeft = DecorData.startingRoomsDecor[lastUsedDecor][0],
                    m_decorMiddle = DecorData.startingRoomsDecor[lastUsedDecor][1],
                    m_decorRight = DecorData.startingRoomsDecor[lastUsedDecor][2],
                    m_backgroundID = 0,
                    m_lootBoxAvailable = 0,
                    m_renovationStage = 0,
                    m_stageOne = 0,
                    m_stageTwo = 0,
                    m_stageThree = 0,
                    m_stageFour = 0
                };
                // Advancing after use means the counter can reach Length, which the else branch
                // catches on the next call.
                lastUsedDecor++;
                return newRoomData;
            }
            else
            {
                // Past the last layout, the counter wraps to 0 and layout 0 is used at once. With
                // 3 layouts, the fourth call sees counter 3, resets, returns layout 0 and leaves
                // the counter at 1. If startingRoomsDecor is empty, this branch is taken and
                // indexing entry 0 throws.
                lastUsedDecor = 0;

                newRoomData = new HotelRoomData
                {
                    m_roomNumber = roomNumber,
                    m_completed = false,
                    m_decorLeft = DecorData.startingRoomsDecor[lastUsedDecor][0],
                    m_decorMiddle = DecorData.startingRoomsDecor[lastUsedDecor][1],
                    m_decorRight = DecorData.startingRoomsDecor[lastUsedDecor][2],
                    m_backgroundID = 0,
                    m_lootBoxAvailable = 0,
                    m_renovationStage = 0,
                    m_stageOne = 0,
                    m_stageTwo = 0,
                    m_stageThree = 0,
                    m_stageFour = 0
                };
                lastUsedDecor++;
                return newRoomData;
            }
        }
    }
}
