/*
 * Moves a map marker onto the node for the current subscene, offset by posBias, each time the
 * marker is enabled. The nodes are collected once from a parent in Awake.
 */
using UnityEngine;

namespace UIRelated
{
    public class MapCurPosIndicator : MonoBehaviour
    {
        [SerializeField]
        private Transform transNodesParent;

        private MapNodeBtn[] mapNodes;

        public Vector2 posBias;

        private void Awake()
        {
            mapNodes = transNodesParent.GetComponentsInChildren<MapNodeBtn>();
        }

        private void OnEnable()
        {
            UpdatePosIndicator();
        }

        private void UpdatePosIndicator()
        {
            int cur_subscene = 0;
            // Without a MainManager, the subscene defaults to 0.
            if (MainManager.Instance != null) cur_subscene = MainManager.Instance.CurActiveSubsceneId;

            Vector2 cur_pos = GetCurSubsceneMapNodeLocalPos(cur_subscene);
            Vector2 final_pos = cur_pos + posBias;
            // The node's local position is copied without conversion, so when no node matches, the
            // marker sits at posBias itself.
            transform.localPosition = final_pos;
        }

        private Vector2 GetCurSubsceneMapNodeLocalPos(int cur_subscene_id)
        {
            foreach (MapNodeBtn node in mapNodes) {
                if (node.targetSubsceneID == cur_subscene_id) return node.transform.localPosition;
            }

            return Vector2.zero;
        }

    } //end of cs class
} //end of namespace
