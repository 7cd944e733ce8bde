/*
 * Fades a full-screen mask in while fading the title music out, then loads the next scene.
 * StartMaskingAndLoadToMainGame starts the fade, and Update advances it each frame. At full
 * opacity, Update stops the music and asks GameManagerBtwScenes to load MainGame, or OpeningCG if
 * the opening tutorial is not done.
 */
using UnityEngine;

using UnityEngine.UI;

namespace TitleRelated
{
    public class SceneCtrlAtTitle : MonoBehaviour
    {
        [SerializeField]
        private Image screenMask;

        private enum WorkPhase
        {
            Inactive,
            MaskingForSceneLoading,
        }
        private WorkPhase myWorkPhase;
        private float maskingProgress;
        [SerializeField]
        private float maskingSpeedFactor = 2f;

        [SerializeField]
        private AudioSource bgmTitle;


        // Start is called before the first frame update
        void Start()
        {
            SetMaskAlpha(0f);

            bgmTitle.Play();
            bgmTitle.volume = 1f;
        }

        // Update is called once per frame
        void Update()
        {
            if(myWorkPhase == WorkPhase.MaskingForSceneLoading)
            {
                // MoveTowards lands exactly on 1, which the equality test below relies on. With
                // maskingSpeedFactor at 2, the fade lasts 0.5 seconds.
                maskingProgress = Mathf.MoveTowards(maskingProgress, 1f, Time.deltaTime * maskingSpeedFactor);
                SetMaskAlpha(maskingProgress);

                bgmTitle.volume = 1f - maskingProgress;

                if (maskingProgress == 1f)
                {
                    bgmTitle.Stop();
                    // Returning to Inactive first ensures the load is requested only once.
                    myWorkPhase = WorkPhase.Inactive;
                    SceneLevel nextScene 
                        = (GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone())?
                        SceneLevel.MainGame : SceneLevel.OpeningCG;

                    GameManagerBtwScenes.Instance.LoadToScene(nextScene);
                }
            }
        }

        public void StartMaskingAndLoadToMainGame()
        {
            SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.StartGame, 1f);

            maskingProgress = 0f;
            myWorkPhase = WorkPhase.MaskingForSceneLoading;
        }

        private void SetMaskAlpha(float attempt_a)
        {
            Color toSet = screenMask.color;
            toSet.a = attempt_a;
            screenMask.color = toSet;

            // Only an alpha of exactly 0 hides the mask object, and SetActive is called only when
            // the active state has to change.
            bool isFullyTransparent = attempt_a == 0f;
            if(screenMask.gameObject.activeInHierarchy == isFullyTransparent)
            {
                screenMask.gameObject.SetActive(!isFullyTransparent);
            }
        }
    }
}
