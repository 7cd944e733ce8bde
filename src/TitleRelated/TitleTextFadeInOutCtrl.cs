/*
 * Fades a Text in and out through its CanvasGroup, and while fully shown it can cycle the text
 * through loadTextContent_CN once per second. FadeIn and FadeOut only set the phase. Update does
 * the easing, snapping to the end value and changing phase once the alpha is close to its target.
 */
using UnityEngine;

using UnityEngine.UI;

namespace TitleRelated
{
    public class TitleTextFadeInOutCtrl : MonoBehaviour
    {
        private float fadingInSpeed = 3;

        private enum TextPhase
        {
            Hidden,
            FadingIn,
            Showing,
            FadingOut,
        }
        private TextPhase myTextPhase;


        public string[] loadTextContent_CN;
        private int loadTextContentIndex;

        private CanvasGroup myCanvasGroup;
        private Text myText;
        private float curAlpha;


        [SerializeField]
        private bool IsUpdatingConnectingText;


        // Start is called before the first frame update
        void Start()
        {
            myCanvasGroup = GetComponent<CanvasGroup>();
            myText = GetComponent<Text>();
            myCanvasGroup.alpha = 0;
        }

        // Update is called once per frame
        void Update()
        {
            if(myTextPhase == TextPhase.FadingIn)
            {
                // Lerp with a per-frame factor closes a fixed share of the gap and never quite
                // arrives, which is why alpha snaps at 0.99. At 60 fps the factor is 0.05, so
                // reaching 0.99 takes about 90 frames, close to 1.5 seconds. Fading out uses the
                // same speed.
                curAlpha = Mathf.Lerp(curAlpha, 1, Time.deltaTime * fadingInSpeed);
                if(curAlpha > 0.99f)
                {
                    curAlpha = 1f;
                    myTextPhase = TextPhase.Showing;
                }
                myCanvasGroup.alpha = curAlpha;
            }

            else if(myTextPhase == TextPhase.Showing)
            {
                if (IsUpdatingConnectingText)
                {
                    UpdateConnectingTextContent();
                }
            }

            else if(myTextPhase == TextPhase.FadingOut)
            {
                curAlpha = Mathf.Lerp(curAlpha, 0, Time.deltaTime * fadingInSpeed);
                if (curAlpha < 0.01f)
                {
                    curAlpha = 0f;
                    myTextPhase = TextPhase.Hidden;
                }
                myCanvasGroup.alpha = curAlpha;
            }
        }

        public void FadeIn()
        {
            myTextPhase = TextPhase.FadingIn;
            // Restarting from 0 makes a repeated FadeIn play the whole fade again.
            curAlpha = 0;
        }

        public void FadeOut()
        {
            myTextPhase = TextPhase.FadingOut;
        }


        private void UpdateConnectingTextContent()
        {
            // The index is whole seconds since startup modulo the array length; for example, 3
            // entries at Time.time 7.4 give 7 % 3 = 1. The array must not be empty.
            loadTextContentIndex = ((int)Time.time) % (loadTextContent_CN.Length);
            myText.text = loadTextContent_CN[loadTextContentIndex];
        }
    }
}
