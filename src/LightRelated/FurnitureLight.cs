/*
 * Switches a furniture light object on while the sun-light system shows night, and off otherwise,
 * including when no sun-light system exists. Start subscribes to the system's time-section change
 * event and applies the current state once. OnDestroy unsubscribes, so a destroyed object is not
 * called back. A reflected handle to Light2D's non-public cookie-sprite field lets a sprite be
 * assigned to a given light.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using System.Reflection;

namespace LightRelated
{
    public class FurnitureLight : MonoBehaviour
    {
        [SerializeField]
        GameObject myLight;

        [SerializeField]
        Light2D samplePointLight;
        [SerializeField]
        Light2D sampleSpriteLight;

        /// <summary>
        /// Looks up the non-public instance field m_LightCookieSprite on Light2D, so
        /// UpdateCookieSprite can write a sprite into it through reflection.
        /// </summary>
        private FieldInfo _LightCookieSprite = typeof(Light2D).GetField("m_LightCookieSprite", BindingFlags.Instance | BindingFlags.NonPublic);

        // Start is called before the first frame update
        void Start()
        {
            if (SunLightSystem.Instance != null)
            {
                SunLightSystem.Instance.onDisplayedTimeSectionChangeHandler += OnDisplayedTimeSectionChanged;
            }

            UpdateMyLight();
        }

        void OnDestroy()
        {
            if (SunLightSystem.Instance != null)
            {
                SunLightSystem.Instance.onDisplayedTimeSectionChangeHandler -= OnDisplayedTimeSectionChanged;
            }
        }

        void UpdateMyLight()
        {
            // Reading DisplayedTimeSection runs the system's Init if its Start has not run yet, so
            // the state is correct even when this Start runs first.
            if (SunLightSystem.Instance != null && SunLightSystem.Instance.DisplayedTimeSection == TimeSectionCode.Night)
            {
                myLight.SetActive(true);
            }
            else
            {
                myLight.SetActive(false);
            }
        }

        void OnDisplayedTimeSectionChanged(System.Object sender, System.EventArgs e)
        {
            UpdateMyLight();
        }

        void UpdateCookieSprite(Light2D _light2D, Sprite sprite)
        {
            _LightCookieSprite.SetValue(_light2D, sprite);
        }

        public void SetupLightElements(InventoryRelated.Item item)
        {
            if (samplePointLight == null || sampleSpriteLight == null)
            {
                return;
            }
        }
    }
}
