/*
 * Supplies game time and a polling clock that turns time changes into events. Start begins a loop
 * that reruns every timeUpdateFreqInSec seconds. Each run raises hour and minute events, pushes
 * the day/night section into a scene event, and advances the saved in-game day counter once the
 * calendar date differs from the last advance. The current time comes from ServerDataManager and
 * can be overridden by inspector test modes. The last-action timestamps behind cool-down and
 * refresh checks live in GameSaveManager.
 */
using UnityEngine;
using System;

public static class TimeActionIdx
{
    public const int FirstLaunchTimeInHistory = 0;
    public const int LastCoinCollectionTime = 1;
    public const int LastXdayUpdateTime = 2;
    public const int LastBeachRetailerRefreshTime = 3;
    public const int LastParkAdPlayedTime = 4;
    public const int LastDroneAdPlayedTime = 5;
    public const int LastNpcAnimUpdateTime = 6;
    public const int MaxTimeActionCount = 7;

    /// <summary>
    /// Returns a label for log messages; indexes outside the listed constants give "undefined".
    /// </summary>
    public static string GetActionTypeName(int idx)
    {
        switch (idx)
        {
            case FirstLaunchTimeInHistory:
                return "FirstLaunchTimeInHistory";
            case LastCoinCollectionTime:
                return "LastCoinCollectionTime";
            case LastXdayUpdateTime:
                return "LastXdayUpdateTime";
            case LastBeachRetailerRefreshTime:
                return "LastBeachRetailerRefreshTime";
            case LastParkAdPlayedTime:
                return "LastParkAdPlayedTime";
            case LastDroneAdPlayedTime:
                return "LastDroneAdPlayedTime";
            case LastNpcAnimUpdateTime:
                return "LastNpcAnimUpdateTime";   
            default:
                return "undefined";
        }
    }
}

public class GameTimer : MonoBehaviour
{
    public int timeUpdateFreqInSec = 10;

    public enum TestTimeMode
    {
        UseRealTime, UsePresetHourAndRealDate, UseRealHourAndPresetDate, UsePresetHourAndPresetDate
    }
    [SerializeField] GameEventRelated.GameSingleEventV3 eventCurTimeSection;
    [SerializeField] TestTimeMode testTimeMode = TestTimeMode.UseRealTime;
    [SerializeField] int presetHour = 0;
    [SerializeField] Vector3Int presetDate = new Vector3Int();
    [SerializeField] bool Test_ForceAddOneXdayPerStart = false;

    public EventHandler onXdayChangedHandler;
    public EventHandler onCurHourChangedHandler;
    public EventHandler onCurMinuteChangedHandler;

    #region initialization
    public static GameTimer Instance { get; private set; }
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Debug.Log("destroying " + name);
            Destroy(gameObject);
        }

        // -1 matches no section that UpdateTimeSection produces, so the first update always writes
        // the section to the scene event.
        CurTimeSection = -1;
    }

    private void Start()
    {
        // Test option: once the tutorial is done, each Start adds one in-game day. The check that
        // follows in UpdateTimeInfo then sees today's stamp and adds no second day.
        if (Test_ForceAddOneXdayPerStart && GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone())
        {
            ProceedOneXday();
        }

        UpdateTimeInfo();
    }


    void UpdateTimeInfo()
    {
        UpdateTimeHour();
        UpdateTimeSection(CurrentTimeInHour);
        CheckIfNeedToUpdateXdayInGame();

        // Invoke calls by method name, so renaming UpdateTimeInfo breaks the loop; each run
        // schedules the next one.
        Invoke("UpdateTimeInfo", timeUpdateFreqInSec);
    }
    #endregion initialization

    #region current time info
    public int CurrentTimeInHour { get { return SystemTimeNow.Hour; } }

    /// <summary>
    /// Both start at 0, so a first update at hour 0 or minute 0 raises no change event.
    /// </summary>
    int lastRecordHour = 0;
    int lastRecordMinute = 0;
    void UpdateTimeHour()
    {
        if (lastRecordHour != CurrentTimeInHour)
        {
            lastRecordHour = CurrentTimeInHour;
            onCurHourChangedHandler?.Invoke(this, EventArgs.Empty);
        }

        var curMinute = SystemTimeNow.Minute;
        if (lastRecordMinute != curMinute)
        {
            lastRecordMinute = curMinute;
            onCurMinuteChangedHandler?.Invoke(this, EventArgs.Empty);
        }
    }

    public int CurTimeSection { get; private set; }
    void UpdateTimeSection(int cur_hour)
    {
        int new_section = -1;
        // Hours 0-5 and 20-23 map to Night, 6-7 to Sunrise, 8-17 to Daytime and 18-19 to Sunset;
        // DateTime hours are always 0-23, so the -1 default is always replaced.
        if (cur_hour >= 0 && cur_hour <= 5)
        {
            new_section = LightRelated.TimeSectionCode.Night;
        }
        else if (cur_hour >= 20 && cur_hour <= 23)
        {
            new_section = LightRelated.TimeSectionCode.Night;
        }
        else if (cur_hour >= 6 && cur_hour <= 7)
        {
            new_section = LightRelated.TimeSectionCode.Sunrise;
        }
        else if (cur_hour >= 8 && cur_hour <= 17)
        {
            new_section = LightRelated.TimeSectionCode.Daytime;
        }
        else if (cur_hour >= 18 && cur_hour <= 19)
        {
            new_section = LightRelated.TimeSectionCode.Sunset;
        }

        if (CurTimeSection != new_section)
        {
            CurTimeSection = new_section;
            // SetThisEventStatus also reports to GameEventManager, so each section change drives
            // the global event response; eventCurTimeSection must be assigned.
            eventCurTimeSection.SetThisEventStatus(CurTimeSection);
        }
    }
    #endregion current time section info

    #region XdayCounter
    void CheckIfNeedToUpdateXdayInGame()
    {
        // Only calendar dates are compared, so each check adds one day however many have passed.
        // For example, with the last advance on the 3rd and now on the 6th, the counter rises by
        // one and is stamped with the 6th.
        if (CheckIfCoolDownIsFinished(TimeActionIdx.LastXdayUpdateTime))
        {
            ProceedOneXday();
        }
    }

    void ProceedOneXday()
    {
        // Stamping first means an immediate re-check sees the same date and adds nothing. Both
        // changes stay in memory until GameSaveManager.SaveGameData runs.
        UpdateLastActionTimeAndSaveIt(TimeActionIdx.LastXdayUpdateTime);
        SaveLoadRelated.GameSaveManager.Instance.XdayInGame += 1;

        Debug.Log("===================");
        Debug.Log("game-day proceeded to: " + XdayInGame);

        onXdayChangedHandler?.Invoke(this, EventArgs.Empty);
    }

    public int XdayInGame
    {
        get
        {
            return SaveLoadRelated.GameSaveManager.Instance.XdayInGame;
        }
    }
    #endregion XdayCounter

    #region time action
    public bool CheckIfCoolDownIsFinished(int time_action_idx, int cool_down_in_sec = 0)
    {
        return SaveLoadRelated.GameSaveManager.Instance.CheckIfCoolDownIsFinished(time_action_idx, cool_down_in_sec);
    }

    public void UpdateLastActionTimeAndSaveIt(int time_action_idx)
    {
        SaveLoadRelated.GameSaveManager.Instance.UpdateLastActionTimeAndSaveIt(time_action_idx);
    }

    public DateTime GetLastActionTime(int time_action_idx)
    {
        return SaveLoadRelated.GameSaveManager.Instance.GetLastActionTime(time_action_idx);
    }
    #endregion time action

    #region item refresh
    /// <summary>
    /// Returns true when the last refresh falls on another calendar date, in another hour in minute
    /// mode, or in another section of time_to_refresh than now. Example with hour boundaries {0,
    /// 12, 18}: a last refresh at 10 is section 0 and now at 13 is section 1, so the result is
    /// true; a last refresh at 13 and now at 17 both give section 1, so the result is false.
    /// </summary>
    public bool CheckIfNeedToRefresh(int time_action_idx, int[] time_to_refresh, bool refresh_time_is_min = false)
    {
        DateTime last_refresh_time = GetLastActionTime(time_action_idx);
        DateTime cur_time = SystemTimeNow;
        Debug.Log("checking if needed to refresh type(" + time_action_idx + ", "+ TimeActionIdx.GetActionTypeName(time_action_idx) + ") last fresh time" + last_refresh_time.ToString() + ", now" + cur_time.ToString());

        if (last_refresh_time.Date != cur_time.Date)
        {
            Debug.Log("if needed?: true (different day).");
            return true;
        }

        int last_refresh_hour = last_refresh_time.Hour;
        int cur_refresh_hour = cur_time.Hour;

        if (refresh_time_is_min && last_refresh_hour != cur_refresh_hour)
        {
            Debug.Log("if needed?: true (requiring min and is different hour).");
            return true;
        }

        int last_check_time = refresh_time_is_min ? last_refresh_time.Minute : last_refresh_hour;
        int cur_check_time = refresh_time_is_min ? cur_time.Minute : cur_refresh_hour;
        int last_time_refresh_idx = FindTimeSpanSectionForRefresh(last_check_time, time_to_refresh);
        int cur_time_refresh_idx = FindTimeSpanSectionForRefresh(cur_check_time, time_to_refresh);

        if (cur_time_refresh_idx != last_time_refresh_idx)
        {
            Debug.Log("if needed?: true (different defined time sections).");
            return true;
        }

        Debug.Log("if needed?: false");
        return false;
    }

    int FindTimeSpanSectionForRefresh(int check_time, int[] time_to_refresh)
    {
        // Boundaries must be ascending, and section i is [time_to_refresh[i],
        // time_to_refresh[i+1]). Values at or past the last boundary, and values below the first,
        // return Length - 1; for example, {6, 12} maps both hour 3 and hour 15 to 1. An empty
        // array gives -1 for every value.
        for (int i = 0; i < time_to_refresh.Length - 1; i++)
        {
            int section_start = time_to_refresh[i];
            int section_end = time_to_refresh[i + 1];

            if (check_time >= section_start && check_time < section_end)
            {
                return i;
            }
        }

        return time_to_refresh.Length - 1;
    }
    #endregion item refresh



    public DateTime SystemTimeNow
    {
        get
        {
            var server_time = NetworkRelated.ServerDataManager.Instance.SystemTimeNow;
            // presetDate holds the year, month and day in x, y and z, and the DateTime constructor
            // throws on a zero component, so preset-date modes need these fields filled.
            // Preset-hour modes fix minutes and seconds at zero, so no minute events fire in them.
            if (testTimeMode == TestTimeMode.UsePresetHourAndPresetDate)
            {
                return new DateTime(presetDate.x, presetDate.y, presetDate.z, presetHour, 0, 0);
            }
            else if (testTimeMode == TestTimeMode.UsePresetHourAndRealDate)
            {
                DateTime t = server_time;
                return new DateTime(t.Year, t.Month, t.Day, presetHour, 0, 0);
            }
            else if (testTimeMode == TestTimeMode.UseRealHourAndPresetDate)
            {
                DateTime t = server_time;
                return new DateTime(presetDate.x, presetDate.y, presetDate.z, t.Hour, t.Minute, t.Second);
            }
            else
            {
                return server_time;
            }
        }        
    }

    public Vector3Int CurrentDate
    {
        get
        {
            DateTime today = SystemTimeNow;
            return new Vector3Int(today.Year, today.Month, today.Day);
        }
    }


}
