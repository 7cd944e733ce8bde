/*
 * Scene singleton that decides which time section is displayed and tints a global 2D light to
 * match. The section comes from a fixed SunLightMode or, for UseRealTime, from GameTimer's current
 * section. It is recomputed at Start, on SetSunLightMode, and when SceneSwitchSensor reports the
 * screen fully masked, so changes appear behind the mask. Listeners subscribe to
 * onDisplayedTimeSectionChangeHandler. Reading DisplayedTimeSection before Start runs Init early,
 * so other components get a valid value whatever their Start order.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

namespace LightRelated
{
    public class SunLightSystem : MonoBehaviour
    {
        public SunLightMode mySunLightMode;

        [SerializeField]
        Light2D globalLight;

        [SerializeField]
        Color colorSunrise = Color.white;
        [SerializeField]
        Color colorDaytime = Color.white;
        [SerializeField]
        Color colorSunset = Color.white;
        [SerializeField]
        Color colorNight = Color.white;

        /// <summary>
        /// Raised after both the section and the light colour are updated. SetSunLightMode raises
        /// it on every call, while the mask path raises it only when the section changed.
        /// </summary>
        public System.EventHandler onDisplayedTimeSectionChangeHandler;

        // 0: night, 1: sun-rise, 2: daylight, 3: sun-set
        int displayedTimeSection;
        public int DisplayedTimeSection
        {
            get
            {
                // Start calls Init again regardless of this flag; that repeat recomputes the same
                // values.
                if (!isStarted)
                {
                    Init();
                }

                return displayedTimeSection;
            }

            private set
            {
                displayedTimeSection = value;
            }
        }

        bool isStarted = false;

        public static SunLightSystem Instance { get; private set; }

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                // A second instance destroys its whole game object and keeps the first one as
                // Instance.
                Destroy(gameObject);
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            if (SceneSwitchSensor.Instance != null)
            {
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler += OnSceneSwitchFullyMasked;
            }

            Init();
        }

        void OnDestroy()
        {
            if (SceneSwitchSensor.Instance != null)
            {
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler -= OnSceneSwitchFullyMasked;
            }
        }

        void Init()
        {
            CheckAndUpdateTimeSection();
            UpdateSunLight();

            isStarted = true;
        }

        /// <summary>
        /// // sets the mode, only for debugging
        /// // when calling this function, system update and message sending occurs
        /// </summary>
        /// <param name="mode"></param>
        public void SetSunLightMode(SunLightMode mode)
        {
            mySunLightMode = mode;
            CheckAndUpdateTimeSection();
            UpdateSunLight();

            onDisplayedTimeSectionChangeHandler?.Invoke(this, System.EventArgs.Empty);
        }

        void OnSceneSwitchFullyMasked(System.Object sender, System.EventArgs e)
        {
            bool isUpdated = CheckAndUpdateTimeSection();
            if (isUpdated)
            {
                UpdateSunLight();
                onDisplayedTimeSectionChangeHandler?.Invoke(this, System.EventArgs.Empty);
            }
        }

        bool CheckAndUpdateTimeSection()
        {
            // GameTimer.Instance must exist whenever the mode is UseRealTime.
            int ts = (mySunLightMode == SunLightMode.UseRealTime) ? GameTimer.Instance.CurTimeSection : TimeSectionCode.GetTimeSectionCode(mySunLightMode);
            // Returns whether the section changed. For example, stored 2 (Daytime) and new 0
            // (Night) stores 0 and returns true. The field starts at 0, so a first result of Night
            // reports no change.
            if (displayedTimeSection != ts)
            {
                displayedTimeSection = ts;
                return true;
            } 

            return false;
        }

        void UpdateSunLight()
        {
            switch (displayedTimeSection)
            {
                // Codes outside 0..3 leave the light colour as it was.
                default:
                    break;
                case TimeSectionCode.Night:
                    globalLight.color = colorNight;
                    break;
                case TimeSectionCode.Sunrise:
                    globalLight.color = colorSunrise;
                    break;
                case TimeSectionCode.Daytime:
                    globalLight.color = colorDaytime;
                    break;
                case TimeSectionCode.Sunset:
                    globalLight.color = colorSunset;
                    break;
            }
        }
    }
}
