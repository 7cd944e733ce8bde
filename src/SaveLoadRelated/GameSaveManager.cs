/*
 * Owns the in-memory save record and the preferences record and moves them between disk and the
 * game's managers. LoadGameData builds a fresh record and replaces it from savedGames.pd and
 * savedGamePrefs.pd unless the debug flag is set; it resets the record to fresh again when the
 * opening tutorial is unfinished. The Load* methods then push fields into the managers, and
 * SaveGameData pulls current values back and writes the file. Between saves, event statuses, the
 * in-game day counter and last-action timestamps are read and written directly in the in-memory
 * record.
 */
using UnityEngine;
using System;
using EncryptionRelated;

namespace SaveLoadRelated
{
    public class GameSaveManager : MonoBehaviour
    {
        public static GameSaveManager Instance { get; private set; }
        GameSaveData SaveDataInMemory = new GameSaveData();
        GameSystemPrefSaveData SavedPrefDataInMemory = new GameSystemPrefSaveData();

        public int eventLength = 400;

        /// <summary>
        /// The in-game day counter is kept as the status of this event slot, so XdayInGame reads
        /// and writes eventStatusList.
        /// </summary>
        const int XdayInGameEventId = 10;

        #region init and load
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }

        void InitSaveGameData()
        {  
            SaveDataInMemory.InitSaveData(eventLength);
        }

        public void SaveGameData()
        {
            SaveGameDataToMemory();
            // A DateTime.MinValue entry means the first-launch time was never set; the first save
            // stamps it with the current game time and later saves leave it alone.
            if (SaveDataInMemory.lastActionTimes[TimeActionIdx.FirstLaunchTimeInHistory] == DateTime.MinValue)
                SaveDataInMemory.lastActionTimes[TimeActionIdx.FirstLaunchTimeInHistory] = GameTimer.Instance.SystemTimeNow;
            SaveMemoryDataToDevice();
        }

        public void SaveSystemPrefData()
        {
            SaveSysPrefDataToMemory();
            SaveSystemPrefMemoryDataToDevice();
        }

        public void LoadGameData()
        {
            // Starting from a fresh record means a missing or unreadable file still leaves usable
            // data, and with AlwaysUseNewSavedGameInDebug set nothing is read from disk.
            InitSaveGameData();

            if (!GameManagerBtwScenes.Instance.AlwaysUseNewSavedGameInDebug)
            {
                LoadDataAndInitializeSavedData();
                LoadSysPrefDataAndInitializaSysPrefData();

                // Loading must come first because the tutorial check reads event status from the
                // just-loaded record. If the tutorial is unfinished, loaded progress is replaced
                // by a fresh record, while loaded preferences are kept.
                bool tutorial_done = GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone();
                Debug.Log("Load data finished. is-tutorial-done?" + tutorial_done);
                if (!tutorial_done)
                {
                    InitSaveGameData();
                }
            }            

            // Set even when reading failed, since fresh data is then in place;
            // UseGameSaveManagerToSaveGameData waits for this flag.
            HasLoadedGameData = true;
        }

        public bool HasLoadedGameData { get; private set; } = false;
        public GameSystemPrefSaveData SysPrefData { get { return SavedPrefDataInMemory; } }
        #endregion init and load

        #region save data to device

        // actual save data from game saved var to data saved var
        void SaveGameDataToMemory()
        {
            // Each field is copied from its manager's Instance, so all of these managers must
            // exist when saving.
            SaveDataInMemory.playerCoin = PlayerDataManager.Instance.playerCoin;
            SaveDataInMemory.ownedItemElemList = PlayerDataManager.Instance.MyInventory.ExportSaveItemElementList();
            SaveDataInMemory.activatedBlogList = BlogRelated.BlogActivationManager.Instance.ExportListOfActivatedBlogID();
            SaveDataInMemory.preActivatedBlogList = BlogRelated.BlogActivationManager.Instance.ExportListOfPreActivatedBlogID();
            SaveDataInMemory.versionIndex = GameManagerBtwScenes.Instance.LocalVersionString;
            SaveDataInMemory.npcStateCardList = DlgRelated.NpcGlobalManagerV2.Instance.ExportNpcStateCards();
            SaveDataInMemory.itemsConsumedAtCurAnimPeriod = DlgRelated.NpcGlobalManagerV2.Instance.ExportItemsConsumedAtCurAnimPeriod();
            SaveDataInMemory.totalMovObjList = InventoryRelated.HomeDecoManager.Instance.ExportMovObjListForGameSave();
            SaveDataInMemory.tuanLaptop = InventoryRelated.HomeDecoManager.Instance.ExportLaptopForGameSave();
            SaveDataInMemory.staticSurfPaperStates = InventoryRelated.HomeDecoManager.Instance.ExportStaticSurfPaperStatesForGameSave();
        }

        void SaveSysPrefDataToMemory()
        {
            SavedPrefDataInMemory.bgmVolumePref = MainManager.Instance.BgmSliderVolume;
            SavedPrefDataInMemory.soundEfxVolumePref = SoundRelated.SoundEfxManager.Instance.SoundExfVolume;
        }

        // data load (saved data to game).
        public void LoadPlayerData()
        {
            PlayerDataManager.Instance.LoadPlayerCoin(SaveDataInMemory.playerCoin);
            PlayerDataManager.Instance.MyInventory.LoadSaveItemElementList(SaveDataInMemory.ownedItemElemList);
        }

        public void LoadBlogData()
        {
            BlogRelated.BlogActivationManager.Instance.LoadListOfActivatedBlogsFromSavedData(SaveDataInMemory.activatedBlogList);
            BlogRelated.BlogActivationManager.Instance.LoadListOfPreActivatedBlogsFromSavedData(SaveDataInMemory.preActivatedBlogList);
        }

        public void LoadHomeDecoData()
        {
            InventoryRelated.HomeDecoManager.Instance.RecoverMovObjAtSceneFromSaveData(SaveDataInMemory.totalMovObjList);
            InventoryRelated.HomeDecoManager.Instance.RecoverLaptopFromSaveData(SaveDataInMemory.tuanLaptop);
            InventoryRelated.HomeDecoManager.Instance.RecoverStaticSurfPapers(SaveDataInMemory.staticSurfPaperStates);
        }

        public void LoadNpcRelatedData()
        {
            DlgRelated.NpcGlobalManagerV2.Instance.LoadNpcStateCardsFromList(SaveDataInMemory.npcStateCardList);
            DlgRelated.NpcGlobalManagerV2.Instance.LoadItemsConsumedAtCurAnimPeriod(SaveDataInMemory.itemsConsumedAtCurAnimPeriod);
        }

        public bool CheckIfSaveGameExists()
        {
            // Checks only the game file, not the preferences file.
            bool exists = System.IO.File.Exists(Application.persistentDataPath + "/savedGames.pd");
            Debug.Log("checking if save file exists: " + exists);
            return exists;
        }
        #endregion save data to device

        #region save/load from data
        void SaveMemoryDataToDevice()
        {
            string save_game_path = Application.persistentDataPath + "/savedGames.pd";

            try
            {
                using System.IO.FileStream file = System.IO.File.Create(save_game_path); //create a file at path
                // The save is written as serialize, then EncryptByteToByte with false. The load
                // path reverses this with DecryptByteToByte and DeserializeFromByte, so both sides
                // must use the same flag. Exceptions are logged rather than rethrown, so a failed
                // save does not stop the game.
                var serialized_byte = EncryptionHelper.SerializeToByte(SaveDataInMemory);
                var encrypt_byte = EncryptionHelper.EncryptByteToByte(serialized_byte, false); // no encryption for now
                file.Write(encrypt_byte, 0, encrypt_byte.Length);
                file.Close(); // close file
                Debug.Log("save game verision index: " + SaveDataInMemory.versionIndex + ", size before encrypt: " + serialized_byte.Length + ", size after encrypt: " + encrypt_byte.Length);
                Debug.Log("Game data successfully saved to:" + save_game_path);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                Debug.LogError("error: save file exception");
            }
        }

        void SaveSystemPrefMemoryDataToDevice()
        {
            string save_game_path = Application.persistentDataPath + "/savedGamePrefs.pd";

            try
            {
                using System.IO.FileStream file = System.IO.File.Create(save_game_path); //create a file at path
                var encrypt_byte = EncryptionHelper.EncryptByteToByte(EncryptionHelper.SerializeToByte(SavedPrefDataInMemory), false); // no encryption for now
                file.Write(encrypt_byte, 0, encrypt_byte.Length);
                file.Close(); // close file
                Debug.Log("Game Sys Prefs data successfully saved to:" + save_game_path);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
                Debug.LogError("error: save sys pref file exception");
            }
        }

        void LoadDataAndInitializeSavedData()
        {
            string game_data_path = Application.persistentDataPath + "/savedGames.pd";

            Debug.Log("checking saved game exist: using default save data path: " + game_data_path);

            if (System.IO.File.Exists(game_data_path))
            {
                Debug.Log("save file exists, load save file");

                // The record is replaced before reading, so an incomplete read returns with this
                // bare object rather than the one built by InitSaveData; InquireEventStatus
                // reinitialises it if its event list is null.
                SaveDataInMemory = new GameSaveData();

                try
                {
                    // open file
                    using System.IO.FileStream file = System.IO.File.Open(game_data_path, System.IO.FileMode.Open); // open a file at path                    
                    int expected_size = (int)file.Length;  // get data amount.
                    byte[] encrypt_byte = new byte[expected_size]; // use byte method to save data.
                    var num_bytes_loaded = file.Read(encrypt_byte, 0, expected_size); // read data from file
                    // A read of 0 bytes is not treated as incomplete and goes on to decoding; any
                    // other short read abandons the file.
                    if (num_bytes_loaded != 0 && num_bytes_loaded < expected_size)
                    {
                        Debug.LogError("read saved-file is incomplete. num of bytes read: " + num_bytes_loaded + ", total: " + expected_size + ". will use new-save-file.");
                        file.Close(); // close file
                        return;
                    }

                    // save data to byte and close the file.
                    var byte_arr = EncryptionHelper.DecryptByteToByte(encrypt_byte, false);
                    SaveDataInMemory = EncryptionHelper.DeserializeFromByte<GameSaveData>(byte_arr);

                    file.Close(); // close file
                }
                catch (Exception e)
                {
                    // Decoding or IO failures land here and leave whatever SaveDataInMemory held
                    // at that point.
                    Debug.LogError("error: load file exception. use new save-data");
                    Debug.LogError(e.ToString());
                }
            }
            else
            {
                Debug.Log("save file does not exist, using default new save-data");
            }
        }

        void LoadSysPrefDataAndInitializaSysPrefData()
        {
            string game_data_path = Application.persistentDataPath + "/savedGamePrefs.pd";

            Debug.Log("checking saved game exist: using default save data path: " + game_data_path);

            if (System.IO.File.Exists(game_data_path))
            {
                // As with the game file, a short read or an exception leaves this default
                // preferences object in place.
                SavedPrefDataInMemory = new GameSystemPrefSaveData();

                Debug.Log("sys prefs file exists, load save file");

                try
                {
                    // open file
                    using System.IO.FileStream file = System.IO.File.Open(game_data_path, System.IO.FileMode.Open); // open a file at path                    
                    int expected_size = (int)file.Length;  // get data amount.
                    byte[] encrypt_byte = new byte[expected_size]; // use byte method to save data.
                    var num_bytes_loaded = file.Read(encrypt_byte, 0, expected_size); // read data from file
                    if (num_bytes_loaded != 0 && num_bytes_loaded < expected_size)
                    {
                        Debug.LogError("read saved-file is incomplete. num of bytes read: " + num_bytes_loaded + ", total: " + expected_size + ". will use new-save-file.");
                        file.Close(); // close file
                        return;
                    }

                    // save data to byte and close the file.
                    var byte_arr = EncryptionHelper.DecryptByteToByte(encrypt_byte, false);
                    SavedPrefDataInMemory = EncryptionHelper.DeserializeFromByte<GameSystemPrefSaveData>(byte_arr);

                    file.Close(); // close file
                }
                catch
                {
                    Debug.LogError("error: load file exception");
                }
            }
            else
            {
                Debug.Log("save sys pref file does not exist, using default new save-sys-pref-data");
            }
        }
        #endregion save/load from data

        #region isssue event
        public int InquireEventStatus(int event_id)
        {
            // A null list is rebuilt through InitSaveGameData before indexing.
            if (SaveDataInMemory.eventStatusList == null)
            {
                InitSaveGameData();
            }

            int len = SaveDataInMemory.eventStatusList.Length;
            // Ids at or past the list length return -2, which SetThisEventStatus refuses as a
            // state.
            if (event_id >= len)
            {
                Debug.Log("error: event_id larger than size of event list");
                return -2;
            }
            return SaveDataInMemory.eventStatusList[event_id];
        }

        public void SetEventStatus(int event_id, int desired_status)
        {
            // Expects eventStatusList to be present, as it is after LoadGameData; ids at or past
            // its length are logged and the write is skipped.
            int len = SaveDataInMemory.eventStatusList.Length;
            if (event_id >= len)
            {
                Debug.LogError("error: event_id larger than size of event list");
                return;
            }
            SaveDataInMemory.eventStatusList[event_id] = desired_status;
        }
        #endregion issue event

        #region last action time index

        #region last action time operation
        public bool CheckIfCoolDownIsFinished(int check_type, int cool_down_in_sec = 0)
        {
            DateTime now_time = GameTimer.Instance.SystemTimeNow;

            // Day advances compare calendar dates only and ignore cool_down_in_sec; any date
            // difference, forward or back, counts as finished.
            if (check_type == TimeActionIdx.LastXdayUpdateTime)
            {
                var last_xday_update = SaveDataInMemory.lastActionTimes[TimeActionIdx.LastXdayUpdateTime].Date;
                return DateTime.Compare(now_time.Date, last_xday_update) != 0;
            }

            // check_type must be a valid index into lastActionTimes.
            var target_time = SaveDataInMemory.lastActionTimes[check_type];
            TimeSpan difference = now_time - target_time;
            // The absolute difference is truncated to whole seconds and must exceed the cool-down.
            // Example: with a cool-down of 60, last at 10:00:00 and now 10:01:30, 90 > 60 gives
            // true; with the default of 0, a gap of 0.8 s truncates to 0 and gives false. A clock
            // moved backwards also counts as elapsed time.
            int time_past_in_sec = Mathf.Abs((int)difference.TotalSeconds);
            bool is_cool_down_done = time_past_in_sec > cool_down_in_sec;
            Debug.Log("cool-down check (" + TimeActionIdx.GetActionTypeName(check_type) + ") done?" + is_cool_down_done + ". last:" + target_time.ToString() + ", now:" + now_time.ToString() + ", time-past(sec):" + time_past_in_sec);
            return is_cool_down_done;
        }

        public void UpdateLastActionTimeAndSaveIt(int check_type)
        {
            DateTime now_time = GameTimer.Instance.SystemTimeNow;
            // Only the in-memory record changes; the new time reaches disk at the next
            // SaveGameData.
            SaveDataInMemory.lastActionTimes[check_type] = now_time;
            Debug.Log("updating action time type (" + TimeActionIdx.GetActionTypeName(check_type) + ") to:" + now_time.ToString());
        }

        public DateTime GetLastActionTime(int type)
        {
            DateTime system_time = GameTimer.Instance.SystemTimeNow;
            int time_action_time_len = SaveDataInMemory.lastActionTimes.Length;
            // An out-of-range type returns the current time, so callers comparing against it see
            // no elapsed time.
            if (type < 0 || type > time_action_time_len - 1)
            {
                return system_time;
            }

            return SaveDataInMemory.lastActionTimes[type];
        }
        #endregion last action time operation

        #endregion last action time index

        #region quick inquiry method
        public int XdayInGame
        {
            get
            {
                // Gives -2 when the event list has no slot at XdayInGameEventId.
                return InquireEventStatus(XdayInGameEventId);
            }
            set
            {
                SetEventStatus(XdayInGameEventId, value);
            }
        }
        #endregion quick inquiry method
    }
}
