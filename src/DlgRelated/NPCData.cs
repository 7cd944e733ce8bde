/*
 * Asset holding an NPC's id, its in-scene sprite and the outline points of its 2D polygon
 * collider.
 */
using UnityEngine;

namespace DlgRelated
{
    [CreateAssetMenu(fileName = "NewNPCData", menuName = "Dialogue/New NPC Data")]
    public class NPCData : ScriptableObject
    {
        public int MyId;
        public Sprite MySpriteInScene;
        public Vector2[] MyColliderPoints;

    }
}
