/*
 * Drives the new-blog Animator through its FadeIn and ToBook triggers and passes the end of each
 * phase on as a C# event. Each *_UsedByAnim method only raises its matching handler. Listeners
 * such as NewBlogAnimManager subscribe to the two handlers.
 */
using UnityEngine;

namespace BlogRelated
{
    public class NewBlogAnimCtrl : MonoBehaviour
    {
        [SerializeField]
        private Animator myAnimCtrl;


        public System.EventHandler onFadeInAnimDoneHandler;
        public System.EventHandler onToBookAnimDoneHandler;

        /// <summary>
        /// Drops all subscribers so that no listener is reached through this object after it is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            onFadeInAnimDoneHandler = null;
            onToBookAnimDoneHandler = null;
        }

        public void OnFadeInDone_UsedByAnim()
        {
            onFadeInAnimDoneHandler?.Invoke(this, System.EventArgs.Empty);
        }

        public void OnToBookDone_UsedByAnim()
        {
            onToBookAnimDoneHandler?.Invoke(this, System.EventArgs.Empty);
        }

        public void StartToFadeIn()
        {
            // The other two triggers are cleared first so that one left set earlier cannot fire a
            // second transition right after FadeIn.
            myAnimCtrl.ResetTrigger("Hide");
            myAnimCtrl.ResetTrigger("ToBook");

            myAnimCtrl.SetTrigger("FadeIn");
        }

        public void StartToBook()
        {
            // The close-window sound plays at full volume (1f) as the entry moves into the book.
            SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(
                SoundRelated.SoundEfxCode.CloseWindow, 1f);

            // Clears FadeIn and Hide so that only ToBook is pending.
            myAnimCtrl.ResetTrigger("FadeIn");
            myAnimCtrl.ResetTrigger("Hide");

            myAnimCtrl.SetTrigger("ToBook");
        }
    }


}
