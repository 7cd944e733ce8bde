/*
 * Shows or hides its own game object according to a list of sun-light modes. The object is active
 * only while the displayed time section matches one of the listed modes, and always when the list
 * is null or empty. It subscribes in Awake, so it keeps receiving change events after hiding
 * itself. Start applies the schedule once, and OnDestroy unsubscribes.
 */
using UnityEngine;
using static LightRelated.TimeSectionCode;

namespace LightRelated
{
    public class ObjBasedOnTimeSec : MonoBehaviour
    {
        [SerializeField]
        SunLightMode[] presenceSchedule;

        void Awake()
        {
            if (SunLightSystem.Instance != null)
            {
                SunLightSystem.Instance.onDisplayedTimeSectionChangeHandler += OnTimeSectionChangedBySunLightSystem;
            }
            gameObject.SetActive(true);
        }

        // Start is called before the first frame update
        void Start()
        {
            CheckToPresentMyself();
        }

        void OnDestroy()
        {
            if (SunLightSystem.Instance != null)
            {
                SunLightSystem.Instance.onDisplayedTimeSectionChangeHandler -= OnTimeSectionChangedBySunLightSystem;
            }
        }

        void OnTimeSectionChangedBySunLightSystem(System.Object sender, System.EventArgs e)
        {
            CheckToPresentMyself();
        }

        void CheckToPresentMyself()
        {
            bool validToPresent = CheckIfValidToPresentMyself();
            // Deactivating here does not remove the event subscription, which is what lets a
            // hidden object reappear when the section changes.
            gameObject.SetActive(validToPresent);
        }

        bool CheckIfValidToPresentMyself()
        {
            // null: always appear, length 0: always appear
            if (presenceSchedule == null)
            {
                return true;
            }
            if (presenceSchedule.Length == 0)
            {
                return true;
            }

            // A non-empty schedule requires SunLightSystem.Instance to exist at this point.
            int displayedTimeSection = SunLightSystem.Instance.DisplayedTimeSection;
            foreach (var scheduled_mode in presenceSchedule)
            {
                // Each mode is mapped through GetTimeSectionCode, so UseRealTime or any other
                // unmapped mode in the schedule counts as Daytime.
                if (GetTimeSectionCode(scheduled_mode) == displayedTimeSection)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
