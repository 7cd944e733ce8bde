/*
 * Defines the integer codes for the four time sections (0 night, 1 sunrise, 2 daytime, 3 sunset)
 * used by the light components, and maps a SunLightMode to its code.
 */
using UnityEngine;

namespace LightRelated
{
    public static class TimeSectionCode
    {
        public const int Night = 0;
        public const int Sunrise = 1;
        public const int Daytime = 2;
        public const int Sunset = 3;

        public static int GetTimeSectionCode(SunLightMode sun_light_mode)
        {
            int timeSectionCode;
            switch (sun_light_mode)
            {
                case SunLightMode.Daytime:
                    timeSectionCode = Daytime;
                    break;
                case SunLightMode.Night:
                    timeSectionCode = Night;
                    break;
                case SunLightMode.Sunrise:
                    timeSectionCode = Sunrise;
                    break;
                case SunLightMode.Sunset:
                    timeSectionCode = Sunset;
                    break;
                // Any other mode, including UseRealTime, yields Daytime, so callers that want the
                // real-time section must handle that mode themselves, as SunLightSystem does.
                default:
                    timeSectionCode = Daytime;
                    break;
            }

            return timeSectionCode;
        }
    }
}
