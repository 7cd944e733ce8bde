namespace DlgRelated
{
    public static class VirtualNpcDepot
    {
        public enum Person
        {
            Tuanzi = 1,
        }
    }

    /// <summary>
    /// Constant agent ids. Values are distinct and start at 1.
    /// </summary>
    public static class NpcAgentV2
    {
        public static class AgentNamesAndIds
        {
            public const int Lafuqiu = 1;
            public const int Jumbo = 2;
            public const int Tiny = 3;
        }
    }

    public static class NpcAnims
    {
        public const int npcWakeUpInit = 0;
    }
}
