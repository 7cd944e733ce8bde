/*
 * Plays an opening sequence of slides one after another, showing a next button or a confirm button
 * once each slide has faded in. Start activates and initialises every slide, subscribes to its
 * fade-in event and fades in slide 0. PlayNextSlide fades the current slide out and the following
 * one in, and confirming loads the loading scene.
 */
using SoundRelated;
using UnityEngine;
using UnityEngine.UI;

namespace OpenCGRelated
{
    public class OpenCGCtrl : MonoBehaviour
    {
        [SerializeField]
        private OpenCGSingleSlideCtrl[] mySlideList;
        [SerializeField]
        private GameObject btnNextSlide;
        [SerializeField]
        private GameObject btnConfirm;
        /// <summary>
        /// Index of the slide on screen; it only moves forward and stays below mySlideList.Length.
        /// </summary>
        private int curSlideID = 0;
        // Start is called before the first frame update
        void Start()
        {
            btnNextSlide.SetActive(false);
            btnConfirm.SetActive(false);

            //init the list of slides
            for (int i = 0; i < mySlideList.Length; i++)
            {
                mySlideList[i].gameObject.SetActive(true);
                mySlideList[i].onSlideFinishFadingInHandler += OnSingleSlideFinishFadingIn;
                // Init fetches the slide's Animator, so it must run before the FadeIn below. The
                // list must hold at least one slide, or indexing slide 0 throws.
                mySlideList[i].Init();
            }

            //start the play in sequence
            mySlideList[curSlideID].FadeIn();
        }

        private void OnDestroy()
        {
            for (int i = 0; i < mySlideList.Length; i++)
            {
                mySlideList[i].onSlideFinishFadingInHandler -= OnSingleSlideFinishFadingIn;
            }
        }

        // event handlers--------------------------
        private void OnSingleSlideFinishFadingIn(object sender, System.EventArgs e)
        {
            // With three slides, slides 0 and 1 reveal the next button and slide 2 reveals the
            // confirm button.
            if (curSlideID < mySlideList.Length - 1)
            {
                btnNextSlide.SetActive(true);
                btnConfirm.SetActive(false);
            }
            else
            {
                btnNextSlide.SetActive(false);
                btnConfirm.SetActive(true);
            }
        }


        // methods----------------------
        //called by upper ui
        public void PlayNextSlide()
        {
            // Hiding the button first means it can be pressed only once per slide; it reappears
            // when the next slide finishes fading in.
            btnNextSlide.SetActive(false);
            SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.OpenWindow, 1f);
            if (curSlideID < mySlideList.Length - 1)
            {
                mySlideList[curSlideID].FadeOut();
                curSlideID++;
                Debug.Log("play next slide: " + curSlideID);
                mySlideList[curSlideID].FadeIn();

            }
        }

        //called by upper ui "confirm" button
        public void OnConfirmBtnClicked()
        {
            btnConfirm.SetActive(false);
            SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.OpenWindow, 1f);
            GameManagerBtwScenes.Instance.LoadToScene(SceneLevel.LoadingPage);
        }

    }
}
