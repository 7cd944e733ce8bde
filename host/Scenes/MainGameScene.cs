using static Host.SceneKit;

namespace Host.Scenes
{
    /// <summary>Build index 1: the main game.</summary>
    public static class MainGameScene
    {
        public static void Build()
        {
            TitleScene.BuildSoundEfx();
        }
    }
}
