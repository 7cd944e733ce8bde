namespace GameEventRelated
{
    public enum EventStateRangeAdvTalk
    {
        ShowingBubbleDlg = 0,
        LoadingAdDuringBubbleDlgShowing = 1,
        AdLoadFailedDuringBubbleDlgShowing = 2,
        ConfirmedPlayAdFromYes_AdPlayed = 3,
        ConfirmedPlayAdFromYes_AdNotPlayed = 4,
        BubbleDlgAfterAdShowed = 5,
        AdCooling = 6,
    }

    /// <summary>
    /// The values are explicit and not contiguous, so they are not indices.
    /// </summary>
    public enum EventStatusGlobalCommon
    {
        AbNormalStateToReset_BackToAllIdle = -1,
        WaitingForFadeIn = 2,
        UnsolvedErrorState = 99,
    }
}
