/*
 * Shows a newly unlocked blog entry in a full-screen sequence. It instantiates the entry prefab
 * under a holder, freezes the game, fades the panel in, waits for a completed touch, then plays
 * the to-book animation and raises onToBookAnimDoneHandler. The isDetectingClick flag links the
 * stages: it stays false until the fade-in event arrives and is cleared again on the first
 * completed touch. A fully masked scene switch hides the panel.
 */
using UnityEngine;

namespace BlogRelated
{
    public class NewBlogAnimManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject mySectionParent;

        [SerializeField]
        private NewBlogAnimCtrl myBlogAnimCtrl;

        [SerializeField]
        private Transform blogHolder;

        private BlogMonoEntryV2 curBlogEntry;

        public System.EventHandler onToBookAnimDoneHandler;

        private bool isDetectingClick;


        /// <summary>
        /// The panel stays hidden until StartNewBlogAnim shows it.
        /// </summary>
        private void Awake()
        {
            mySectionParent.SetActive(false);
        }

        /// <summary>
        /// The scene-switch hook is added only if SceneSwitchSensor.Instance already exists when
        /// Start runs.
        /// </summary>
        void Start()
        {
            myBlogAnimCtrl.onFadeInAnimDoneHandler += OnNewBlogAnimFadeInDone;
            myBlogAnimCtrl.onToBookAnimDoneHandler += OnNewBlogAnimToBookDone;

            if (SceneSwitchSensor.Instance != null)
            {
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler += OnSceneSwitchFullyMasked;
            }

        }

        private void OnDestroy()
        {
            if (SceneSwitchSensor.Instance != null)
            {
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler -= OnSceneSwitchFullyMasked;
            }

            onToBookAnimDoneHandler = null;
        }

        /// <summary>
        /// Nothing in this class unfreezes the game after FreezeEverything.
        /// </summary>
        public void StartNewBlogAnim(int blog_so_id)
        {
            AssembleBlogPresenter(blog_so_id);

            MainManager.Instance.FreezeEverything();

            mySectionParent.SetActive(true);

            // Touches are ignored until the fade-in event sets the flag, so a touch during the
            // fade-in cannot skip ahead.
            isDetectingClick = false;
            myBlogAnimCtrl.StartToFadeIn();
        }


        void Update()
        {
            if (isDetectingClick)
            {
                // Only the first touch is read, and mouse input is not checked. The book animation
                // starts when the touch lifts, and clearing the flag makes it fire once.
                if (Input.touchCount == 0)
                {
                    return;
                }

                var touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Ended)
                {
                    myBlogAnimCtrl.StartToBook();
                    isDetectingClick = false;
                }
            }

        }

        /// <summary>
        /// Destroys the previous entry first so that only one sits under blogHolder. On an unknown
        /// ID it logs and leaves the holder empty, but the game still freezes and the panel still
        /// fades in.
        /// </summary>
        private void AssembleBlogPresenter(int blog_so_id)
        {
            if (curBlogEntry != null)
            {
                Destroy(curBlogEntry.gameObject);
                curBlogEntry = null;
            }


            var prefab_obj = BlogPoolManager.Instance.GetBlogSampleById(blog_so_id);

            if (prefab_obj == null)
            {
                Debug.LogError("cannot find blog-id(" + blog_so_id.ToString() + ") in sample list");
                return;
            }

            curBlogEntry = Instantiate(prefab_obj, blogHolder);

            // Stamps the entry with the game's current date at the moment it is shown.
            curBlogEntry.SetBlogDate(GameTimer.Instance.CurrentDate);
        }


        private void OnSceneSwitchFullyMasked(object sender, System.EventArgs e)
        {
            if (mySectionParent.activeSelf)
            {
                mySectionParent.SetActive(false);
            }
        }


        private void OnNewBlogAnimToBookDone(object sender, System.EventArgs e)
        {
            onToBookAnimDoneHandler?.Invoke(this, System.EventArgs.Empty);
        }


        private void OnNewBlogAnimFadeInDone(object sender, System.EventArgs e)
        {
            
            isDetectingClick = true;
        }

    }

}
