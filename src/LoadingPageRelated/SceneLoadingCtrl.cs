/*
 * Loads the MainGame scene asynchronously and mirrors its progress on a slider.
 * StartLoadingProcess starts the coroutine, which polls the AsyncOperation once per frame until
 * the load completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace LoadingPageRelated
{
    public class SceneLoadingCtrl : MonoBehaviour
    {
        [SerializeField]
        private Slider myProgressSlider;

        private enum WorkPhase
        {
            Inactive,
            MaskingForSceneLoading,
        }
        private WorkPhase myWorkPhase;
        private float maskingProgress;


        // Update is called once per frame
        void Update()
        {
        }

        public void StartLoadingProcess()
        {
            StartCoroutine(LoadMainGameScene());
        }

        private IEnumerator LoadMainGameScene()
        {
            yield return null; // 确保加个Idle前摇

            // The scene is chosen by build index, cast from SceneLevel.MainGame.
            AsyncOperation asyncOp = SceneManager.LoadSceneAsync((int)SceneLevel.MainGame);
            asyncOp.allowSceneActivation = false; //关键, Always prevent automatically activation since we need custom LOADING page.

            while (!asyncOp.isDone)
            {
                UpdateLoadingProgress(asyncOp.progress);

                // With activation off, Unity holds progress at 0.9 once loading finishes.
                // Activation is allowed at that point, so the slider reads at most 0.9 before
                // isDone ends the loop.
                if (asyncOp.progress >= 0.9f && !asyncOp.allowSceneActivation)
                {
                    asyncOp.allowSceneActivation = true;
                }
                yield return null;
            }
        }

        private void UpdateLoadingProgress(float progress)
        {
            // normalizedValue maps 0–1 onto the slider's own min–max range.
            myProgressSlider.normalizedValue = progress;
        }
    }
}
