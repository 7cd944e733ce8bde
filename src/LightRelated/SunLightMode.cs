/*
 * Sun lighting modes: four fixed times of day, plus UseRealTime as value 4.
 */
using UnityEngine;

namespace LightRelated
{
    public enum SunLightMode
    {
        Daytime = 0,
        Night = 1,
        Sunrise = 2,
        Sunset = 3,
        UseRealTime = 4,
    }
}
