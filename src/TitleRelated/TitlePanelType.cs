/*
 * States of the title screen panel, from Inactive through connecting, login, start and connection
 * failed.
 */
using UnityEngine;

namespace TitleRelated
{
    public enum TitlePanelType
    {
        Inactive = 0,
        Panel_Connecting = 1,
        Panel_TapLoginButoon = 2,
        Panel_ClickToStart = 3,
        Panel_ConnectionFailed = 4,
    }
}
