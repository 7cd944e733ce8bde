using DlgRelated;
using UnityEngine;
using static Host.SceneKit;

namespace Host.Scenes
{
    /// <summary>
    /// The developers' tool scenes, outside the game's build list: the host loads one instead of the title when asked
    /// (--tool NAME), so the game's own scenes stay as they are.
    /// </summary>
    public static class ToolScenes
    {
        public const int NpcRecorderIndex = 10;

        /// <summary>The NPC collider recorder: an NPC whose outline was drawn in the scene, the NPC data asset it is stored in, and a sample NPC to spawn.</summary>
        public static void NpcRecorder()
        {
            var camGo = Obj("Main Camera");
            camGo.tag = "MainCamera";
            camGo.transform.position = new Vector3(0, 0, -10);
            Add<Camera>(camGo).orthographicSize = 5f;

            var data = ScriptableObject.CreateInstance<NPCData>();
            data.name = "TuanziData";
            data.MyId = DialogueScene.Tuanzi;
            data.MySpriteInScene = Art("npc_tuanzi");
            data.MyColliderPoints = new Vector2[0];

            var drawn = Obj("NpcTestObj");
            Add<PolygonCollider2D>(drawn).points = new[] { new Vector2(-0.4f, 0f), new Vector2(0.4f, 0f), new Vector2(0.3f, 1.1f), new Vector2(-0.3f, 1.1f) };
            Add<SpriteRenderer>(drawn).sprite = data.MySpriteInScene;

            var sample = Obj("NpcSample", GameAssets.PrefabRoot);
            Add<PolygonCollider2D>(sample);
            Add<SpriteRenderer>(sample);

            var recorder = Add<NPCDataRecorder>(Obj("NPCDataRecorder"));
            recorder.npcDataToBeRecorded = data;
            recorder.npcTestObj = drawn;
            recorder.npcSample = sample;
        }
    }
}
