/*
 * Exposes a sub-scene's ID and its horizontal limits. The limits are read on each access as the
 * world x of direct children named xBoundLeft and xBoundRight, and a missing child yields 0.
 */
using UnityEngine;

namespace SceneRelated
{
    public class SubSceneObj : MonoBehaviour
    {
        public int MySubsceneID;

        #region Public Properties

        public float XBoundLeft
        {
            get
            {
                var obj = transform.Find("xBoundLeft");
                if (obj == null) { return 0; }

                return obj.position.x;
            }
        }

        public float XBoundRight
        {
            get
            {
                var obj = transform.Find("xBoundRight");
                if (obj == null) { return 0; }

                return obj.position.x;
            }
        }

        #endregion
    }
}
