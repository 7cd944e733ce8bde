/*
 * Plain data for one bubble line: anchor position and corner mode, size, lifetime, content and
 * speaker; defaults mark unassigned text, and the speaker id defaults to -1.
 */
using UnityEngine;

namespace DlgRelated{
    public class SingleBubbleDlgData{
        public Vector3 myAnchorPos;
        public BubbleAnchorMode myAnchorMode;
        public Vector2 bubbleSize;
        public float lifeTime = 3f;
        public string content = "unassigned content";
        public string speakerName = "unassigned speaker";
        public int speakerID = -1;

        public SingleBubbleDlgData(){ // parameterless constructor
            myAnchorPos = Vector3.zero;
            myAnchorMode = BubbleAnchorMode.RefAnchorAtUpperLeft;
            bubbleSize = new Vector2(8f, 1.5f);
        }
    }
}
