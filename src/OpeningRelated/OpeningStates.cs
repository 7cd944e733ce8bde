namespace OpeningRelated
{
    /// <summary>
    /// states of the home-talk event (opening tutorial); event 30 reaching 10 ends the opening.
    /// 0 and 5 are the talk-end states set by the dialogue data.
    /// </summary>
    public enum EStatus
    {
        /// <summary>
        /// -1 matches the value every event status starts at in a fresh save.
        /// </summary>
        SleepToPlantReady = -1,
        CollectYuanbaoDone = 1,
        CameraMoving = 6,
        StartDecoYardDone = 7,
        Opening1Done = 8,
        PlantToWorkReady = 9,
        ClosingBlogPageShown = 10,
    }

    public static class SceneIDs
    {
        public const int Opening = 0;
    }
}
