/*
 * Wraps a slide's Animator: FadeIn and FadeOut set triggers of those names, which must exist in
 * the Animator, and OnFadeInAnimFinished raises onSlideFinishFadingInHandler for the slide
 * sequence.
 */
using UnityEngine;

namespace OpenCGRelated
{
    public class OpenCGSingleSlideCtrl : MonoBehaviour
    {
        public System.EventHandler onSlideFinishFadingInHandler;

        private Animator myAC;
        public void Init()
        {
            myAC = GetComponent<Animator>();
        }
        private void OnFadeInAnimFinished()
        {
            onSlideFinishFadingInHandler?.Invoke(this, System.EventArgs.Empty);
        }

        public void FadeIn()
        {
            myAC.SetTrigger("FadeIn");
        }

        public void FadeOut()
        {
            myAC.SetTrigger("FadeOut");
        }
    }
}
