/*
 * A button that tracks PosInScene's world position every frame and carries a TargetSceneID.
 */
using UnityEngine;

namespace FastProtoCodes
{
    public class SceneTransitionBtn : MonoBehaviour
    {
        //================================
        public int TargetSceneID;
        /// <summary>
        /// Must be assigned; Update reads it every frame.
        /// </summary>
        public Transform PosInScene;

        private void Update()
        {
            this.transform.position = PosInScene.position;
        }
        //================================

        /// <summary>
        /// Scene Transition Button
        /// </summary>
        public void OnClickSceneTransitionBtn()
        {
        }
    }


}
