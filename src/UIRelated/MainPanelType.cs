/*
 * Identifiers for the main UI panels; besides the panels themselves, the list includes Inactive
 * (0) and CloseAllAndResume (6).
 */
using UnityEngine;

namespace UIRelated
{
    public enum MainPanelType
    {
        Inactive = 0,
        InventoryPanel = 1,
        MapPanel = 2,
        Handbook = 3,
        ItemDetailsOnly = 4,
        InsufficientFund = 5,
        CloseAllAndResume = 6,
        SettingsPanel = 7,
        BedSetupPanel = 8,
        MusicInstrumentPanel = 9,
        WelcomePage = 10,
        AdLoadingPage = 11,
        MiniGamePanel = 12,
    }
}
