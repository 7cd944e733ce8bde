/*
 * Plays a fade-in or fade-out through Animator triggers; each call resets the opposite trigger
 * first so a pending one cannot fire afterwards.
 */
using UnityEngine;


namespace UIRelated
{
    public class BtnAtSceneAnimCtrl : MonoBehaviour
    {
        [SerializeField] private Animator myAnimCtrl;

        public void StartFadeInAnim()
        {
            myAnimCtrl.ResetTrigger("FadeOut");
            myAnimCtrl.SetTrigger("FadeIn");
        }


        public void StartFadeOutAnim()
        {
            myAnimCtrl.ResetTrigger("FadeIn");
            myAnimCtrl.SetTrigger("FadeOut");
        }

    }// end of class
}
