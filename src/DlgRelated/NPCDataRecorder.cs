/*
 * Defines a serializable per-NPC status record and a keyboard-driven recorder. Space copies the
 * polygon collider points of npcTestObj into the NPCData asset. Z instantiates npcSample under
 * this object and applies the recorded points and sprite to it, so the stored shape can be
 * checked.
 */
using UnityEngine;

namespace DlgRelated
{
    /// <summary>
    /// Serializable so Unity can store it in fields. It holds an NPC id, status and facing codes, a
    /// position and a subscene id.
    /// </summary>
    [System.Serializable]
    public class NPCStatusData
    {
        public int MyNpcId;
        public int MyStatusCode;
        public int MyFacingCode;

        public Vector3 CurPos;
        public int SubsceneID;
    }

    public class NPCDataRecorder : MonoBehaviour
    {
        public NPCData npcDataToBeRecorded;
        public GameObject npcTestObj;
        public GameObject npcSample;
        public int testID;

        private void Start()
        {
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                RecordData();
            }
            if (Input.GetKeyDown(KeyCode.Z))
            {
                SpawnNPC();
            }
        }

        private void RecordData()
        {
            var colliderRef = npcTestObj.GetComponent<PolygonCollider2D>();
            npcDataToBeRecorded.MyColliderPoints = colliderRef.points;

            Debug.Log("recording npc collider data done.");
        }

        private void SpawnNPC()
        {
            Debug.Log("spawning a NPC...");

            var spawnedNpc = Instantiate(npcSample, transform);
            spawnedNpc.GetComponent<PolygonCollider2D>().points = npcDataToBeRecorded.MyColliderPoints;
            spawnedNpc.GetComponent<SpriteRenderer>().sprite = npcDataToBeRecorded.MySpriteInScene;
        }
    }
}
