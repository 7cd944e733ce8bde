/*
 * Dialogue constants: the corners a speech bubble can anchor to, and NPC posture codes, with
 * standing as 0 and sitting as 1.
 */
using UnityEngine;

namespace DlgRelated
{
    public enum BubbleAnchorMode
    {
        RefAnchorAtUpperLeft = 0,
        RefAnchorAtUpperRight = 1,
        RefAnchorLowerLeft = 2,
        RefAnchorLowerRight = 3,
    }

    public static class NPCStatusCode
    {
        public const int Standing = 0;

        public const int Sitting = 1;
    }
}
