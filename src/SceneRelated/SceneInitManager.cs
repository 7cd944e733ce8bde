/*
 * Decides where a session starts: the camera's start x and the first subscene id. DebugMode,
 * unless GameManagerBtwScenes forces build behaviour, keeps the editor camera position and the
 * serialized id; otherwise the result depends on whether the opening tutorial is done.
 */
using UnityEngine;
using SceneRelated;

namespace SceneRelated
{
    public class SceneInitManager : MonoBehaviour
    {
        public enum InitModes { DebugMode, BuildMode }
        public InitModes gameInitMode;

        [SerializeField] private int initSubSceneID;

        public Transform transCameraOpeningPos;

        /// <summary>
        /// Makes the random pick happen once, so every later read of SceneStartSubsceneID agrees.
        /// </summary>
        private bool hasGeneratedRandomedInitID = false;


        #region accessors
        public float CameraStartPosX
        {
            get
            {
                bool temp_overwrite_init_mode_as_build = GameManagerBtwScenes.Instance.OverwriteInitModeAsBuild;
                if ((gameInitMode == InitModes.DebugMode) && !temp_overwrite_init_mode_as_build)
                {
                    return MainManager.Instance.MyCamera.CamStartPosXinEditor;
                }

                // After the tutorial the camera starts at 0; before it, at the opening marker's x.
                if (GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone()) { return 0f; }

                return transCameraOpeningPos.position.x;
            }
        }

        public int SceneStartSubsceneID
        {
            get
            {
                bool temp_overwrite_init_mode_as_build = GameManagerBtwScenes.Instance.OverwriteInitModeAsBuild;
                if ((gameInitMode == InitModes.DebugMode) && !temp_overwrite_init_mode_as_build)
                {
                    return initSubSceneID;
                }

                // Tutorial not finished: always subscene 1.
                if (!GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone()) { return 1; }

                if (hasGeneratedRandomedInitID) { return initSubSceneID; }

                // Integer Random.Range excludes the upper end, so with 4 children the id is 0 to
                // 3; it overwrites initSubSceneID and is cached.
                int temp_num = MainManager.Instance.TotalSubsceneCount;
                initSubSceneID = UnityEngine.Random.Range(0, temp_num);

                Debug.Log("randomed init-subscene-id: " + initSubSceneID.ToString());

                hasGeneratedRandomedInitID = true;
                
                return initSubSceneID;
            }
        }
        #endregion
    }
}
