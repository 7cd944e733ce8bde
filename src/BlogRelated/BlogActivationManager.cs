/*
 * Decides when blog entries from the blog pool become visible to the player, and builds their UI
 * instances under blogHolder. Blogs move through two lists matched by id. Game events and item
 * acquisitions put qualifying non-daily blogs into a pending pre-activation list. Each check (at
 * start, after a subscene switch, or through StartDayZeroBlog) activates at most one blog. A day
 * change sets a flag, so the next check first tries a festival blog, then the next daily blog in
 * dailyBlogOrder, and falls back to the pending list only when neither activates. Activating
 * clones the pooled sample, may set an attached event's state and plays the new-blog animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BlogRelated
{
    public class BlogActivationManager : MonoBehaviour
    {
        [SerializeField]
        private Transform blogHolder;
        [SerializeField]
        private ScrollRect myScrollRect;
        [SerializeField]
        private BlogReminderCtrl myReminderCtrl;
        [SerializeField]
        private GameEventRelated.GameSingleEventV3[] myAttachedEvents;
        [SerializeField]
        private GameEventRelated.GameEventSensor myEventSensor;
        [SerializeField]
        private NewBlogAnimManager myNewBlogAnimManager;
        [SerializeField, Tooltip("nominal order. actual order depends on festival blog and daily blog's condition")]
        private BlogScrObjEntryV2[] dailyBlogOrder;
        [SerializeField]
        private bool logBlogRelatedMsg;
        /// <summary>
        /// Raised after the new-blog animation reaches the book, once the reminder is enabled and
        /// MainManager has been told to resume.
        /// </summary>
        public System.EventHandler onNewBlogAnimToBookDoneInBlogManagerHandler;
        //============================================
        List<BlogScrObjEntryV2> preActivateBlogList= new List<BlogScrObjEntryV2>();
        /// <summary>
        /// Live UI instances of activated blogs, in the order they were added.
        /// AddOneBlogIntoActivatedList rejects an id that is already here, so each id appears once.
        /// </summary>
        List<BlogMonoEntryV2> activatedBlogList = new List<BlogMonoEntryV2>();
        public static BlogActivationManager Instance { get; private set; }
        //---------------------------------------------
        //--------------------------------------------
        //Function for initialization
        //--------------------------------------------
        private void Awake()
        {
            // The first instance becomes Instance and a later one destroys its GameObject. Destroy
            // is deferred, so a duplicate still subscribes to the day change below, and its
            // OnDestroy removes that handler.
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
            // Without GameTimer no day change ever sets the flag, so checks then only look at the
            // pending list.
            if(GameTimer.Instance != null)
            {
                GameTimer.Instance.onXdayChangedHandler += OnXdayChanged;
            }
        }
        private void Start()
        {
            if (SceneSwitchSensor.Instance != null)
            {
                SceneSwitchSensor.Instance.onSceneSwitchDoneHandler += OnMovingToNewSubscene;
            }
            if (LocalizationManager.Instance != null)
            {
                LocalizationManager.Instance.onLanguageChangeHandler += OnLanguageChanged;
            }
            if (myEventSensor != null)
            {
                myEventSensor.onEventConditionSatisfiedHandler += OnRelevantEventStatusChanged;
            }
            myNewBlogAnimManager.onToBookAnimDoneHandler += OnNewBlogAnimToBookDone;
            // Runs after every subscription above, so a blog activated during this first check
            // already has the animation-done handler attached.
            InitAtStart();
        }
        /// <summary>
        /// Removes each subscription made in Awake and Start, each guarded because the other
        /// singletons may already be gone when this object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (SceneSwitchSensor.Instance != null)
            {
                SceneSwitchSensor.Instance.onSceneSwitchDoneHandler -= OnMovingToNewSubscene;
            }
            if (LocalizationManager.Instance != null)
            {
                LocalizationManager.Instance.onLanguageChangeHandler -= OnLanguageChanged;
            }
            if(GameTimer.Instance != null)
            {
                GameTimer.Instance.onXdayChangedHandler -= OnXdayChanged;
            }
            if (myEventSensor != null)
            {
                myEventSensor.onEventConditionSatisfiedHandler -= OnRelevantEventStatusChanged;
            }
            if (myNewBlogAnimManager != null)
            {
                myNewBlogAnimManager.onToBookAnimDoneHandler -= OnNewBlogAnimToBookDone;
            }
        }

        private void InitAtStart()
        {
            // Blog data is loaded before the check, so the check sees whatever that call restores.
            // Before the opening tutorial is done, nothing is activated at start.
            GameManagerBtwScenes.Instance.LoadBlogData();
            if (GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone())
            {
                CheckIfAnyBlogNeedTobeActivated();
            }
        }
        //--------------------------------------------
        //--------------------------------------------
        //Functions for the activation of new blogs
        //--------------------------------------------
        public bool NeedToActivateXdayBlogAtNextCheck { get; private set; }
        private void OnXdayChanged(object sender, System.EventArgs e)
        {
            // Only raises the flag. The daily or festival activation waits for the next check,
            // such as the next subscene switch.
            NeedToActivateXdayBlogAtNextCheck = true;
        }
        private void CheckIfAnyBlogNeedTobeActivated()
        {
            // The flag is cleared whether or not a daily or festival blog was found, so a day with
            // no eligible one is not retried. When one is activated, the pending list is left for
            // a later check, keeping to one new blog per call.
            if (NeedToActivateXdayBlogAtNextCheck)
            {
                bool success_activation_daily = CheckAndActivateIfAnyDailyOrFestivalBlog();
                NeedToActivateXdayBlogAtNextCheck = false;
                if (success_activation_daily) { return; }
            }
            CheckPreActivatedBlogsOnMovingToNewSubscene();
        }
        public void StartDayZeroBlog()
        {
            // Unlike Start and the subscene handler, this runs the check without testing whether
            // the opening tutorial is done.
            CheckIfAnyBlogNeedTobeActivated();
        }
        private void OnMovingToNewSubscene(object sender, System.EventArgs e)
        {
            if (GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone())
            {
                CheckIfAnyBlogNeedTobeActivated();
            }
        }
        private void OnLanguageChanged(object sender, System.EventArgs e)
        {
            // Pending blogs have no UI yet, so only the activated instances need their localized
            // text refreshed.
            foreach (var elem in activatedBlogList)
            {
                elem.UpdateLocalizableContent();
            }
        }
        private void CheckPreActivatedBlogsOnMovingToNewSubscene()
        {
            if (logBlogRelatedMsg)
            {
                Debug.Log("checking if any blog can be activated. pre-list count:" + preActivateBlogList.Count);
            }
            BlogScrObjEntryV2 found_blog_to_activate = null;
            // Takes the first pending blog, in list order, whose time and NPC conditions both
            // hold. It is removed after the loop because a list cannot change while it is being
            // enumerated. The entry is removed whether or not ActivateOneBlog managed to add it.
            foreach (var elem in preActivateBlogList)
            {
                if (elem.CheckEventRelatedTimeCondition() && elem.CheckNpcRelatedCondition())
                {
                    ActivateOneBlog(elem);
                    found_blog_to_activate = elem;
                    break;
                }
            }
            if (found_blog_to_activate != null)
            {
                preActivateBlogList.Remove(found_blog_to_activate);
            }
        }
        //--------------------------------------------
        //--------------------------------------------
        //new blog anim for activation event
        private void OnNewBlogAnimToBookDone(object sender, System.EventArgs e)
        {
            // Turns the handbook reminder on, resumes the game through MainManager, then forwards
            // the event to this manager's own subscribers.
            myReminderCtrl.SetEnableHandbookReminder(true); 
            MainManager.Instance.ResumeEverything();
            onNewBlogAnimToBookDoneInBlogManagerHandler?.Invoke(this, System.EventArgs.Empty);
        }
        //--------------------------------------------
        private BlogMonoEntryV2 ReconstructBlog(BlogScrObjEntryV2 blog_so, Vector3Int blog_date)
        {
            // The blog asset only supplies the id; the UI comes from a pooled sample prefab cloned
            // under blogHolder. A missing sample returns null, which makes
            // AddOneBlogIntoActivatedList return false.
            BlogMonoEntryV2 blog_sample = BlogPoolManager.Instance.GetBlogSampleById(blog_so.myId);
            if (blog_sample == null)
            {
                Debug.LogError("cannot find blog-id("+blog_so.myId+") in sample list");
                return null;
            }
            else
            {
                BlogMonoEntryV2 new_blog = Instantiate(blog_sample, blogHolder);
                new_blog.SetBlogDate(blog_date);
                // The newest blog becomes the first child, and a normalized vertical position of 1
                // scrolls the view to the top so it is visible. Loading saved blogs in order
                // therefore leaves the last saved one on top.
                new_blog.transform.SetAsFirstSibling();
                myScrollRect.verticalNormalizedPosition = 1f;
                return new_blog;
            }
        }
        //--------------------------------------------
        private bool CheckAndActivateIfAnyDailyOrFestivalBlog()
        {
            // Candidates exclude both activated and pending blogs, so a daily or festival blog
            // already waiting in the pre-activation list is not picked here.
            List<BlogScrObjEntryV2> daily_and_festival_candidates = BlogPoolManager.Instance.FindAllDailyAndFestivalBlogs();
            List<BlogScrObjEntryV2> non_activated_candidates = new List<BlogScrObjEntryV2>();
            foreach (var elem in daily_and_festival_candidates)
            {
                if (CheckIfBlogIsAlreadyActivatedOrPreActivated(elem))
                {
                    continue;
                }
                else
                {
                    non_activated_candidates.Add(elem);
                }
            }
            // Festival blogs come before daily ones. The first festival blog in pool order whose
            // festival time condition holds is activated, and the daily order is then not
            // consulted.
            foreach (var elem in non_activated_candidates)
            {
                if (elem.IsFestivalBlog && elem.CheckIfFestivalTimeConditionIsMet())
                {
                    ActivateOneBlog(elem);
                    return true;
                }
            }
            var daily_blog_to_activate = FindTheNextDailyBlogFromPresetOrder(non_activated_candidates);
            if(daily_blog_to_activate!= null)
            {
                ActivateOneBlog(daily_blog_to_activate);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The blog is dated with GameTimer's current date. If the add is rejected (already
        /// activated, or no sample), neither the event state nor the animation is touched. The
        /// animation starts last, and its completion callback resumes the game.
        /// </summary>
        private void ActivateOneBlog(BlogScrObjEntryV2 blog_so)
        {
            bool success_add =AddOneBlogIntoActivatedList(blog_so, GameTimer.Instance.CurrentDate);
            if (!success_add) { return; }
            CheckAndUpdateEventStateIfNeeded(blog_so);            
            myNewBlogAnimManager.StartNewBlogAnim(blog_so.myId);
        }
        /// <summary>
        /// Follows the preset order rather than the candidates. With order [A, B, C], where A is
        /// already activated and B's time condition fails, C is returned if it is still a
        /// candidate. Find yields null for an id not among the candidates, which tests false.
        /// </summary>
        private BlogScrObjEntryV2 FindTheNextDailyBlogFromPresetOrder(List<BlogScrObjEntryV2> candidate_list)
        {
            for (int i = 0; i < dailyBlogOrder.Length; i++)
            {
                var temp_blog = dailyBlogOrder[i];
                if (!temp_blog.IsDailyBlog)
                {
                    Debug.LogError("blogId:"+temp_blog.myId+" is not a daily blog but in the preset list");
                }
                else if (temp_blog.CheckEventRelatedTimeCondition())
                {
                    if (candidate_list.Find(x => x.myId == temp_blog.myId))
                    {
                        return temp_blog;
                    }
                }
            }
            return null;
        }
        //---------------------------------------------
        private void OnRelevantEventStatusChanged(object sender, System.EventArgs e)
        {
            // The sensor exposes only the last triggered id, so it is read once here. Every
            // relevant blog that is not yet activated or pending, is non-daily and passes its
            // non-time conditions joins the pending list, to be activated at a later check.
            int sensed_event_id = myEventSensor.TriggeredEventID;
            var relevant_blogs = BlogPoolManager.Instance.FindAllBlogsRelevantToEvent(sensed_event_id);
            Debug.Log("relevant event (" + sensed_event_id + ") sensed. candidate list cont:" + relevant_blogs.Count);
            foreach(var elem in relevant_blogs)
            {
                if (!CheckIfBlogIsAlreadyActivatedOrPreActivated(elem))
                {
                    if (elem.CheckIfIsNonDailyBlogAndAllNonTimeRelatedConditionsAreMet())
                    {
                        AddBlogIntoPreActivateList(elem);
                    }
                }
            }
        }
        //---------------------------------------------
        public void OnItemAcquired(int acquired_item_id)
        {
            CheckAndPreActivateBlogOnItemAcquired(acquired_item_id);
        }
        public void OnItemTypeRemoved(int removed_item_id)
        {
        }
        /// <summary>
        /// Uses the same filtering as the event callback, keyed by item id instead. Activation
        /// waits for a later check.
        /// </summary>
        private void CheckAndPreActivateBlogOnItemAcquired(int acquired_item_id)
        {
            var candidate_list = BlogPoolManager.Instance.FindAllBlogsRelevantToItem(acquired_item_id);
            Debug.Log("checking if any item related blog can be pre-activated. candidate list count:" + candidate_list.Count);
            if (candidate_list.Count == 0) { return; }
           
            foreach (var elem in candidate_list)
            {
                if (!CheckIfBlogIsAlreadyActivatedOrPreActivated(elem))
                {
                    if (elem.CheckIfIsNonDailyBlogAndAllNonTimeRelatedConditionsAreMet())
                    {
                        AddBlogIntoPreActivateList(elem);
                    }
                }
            }
        }
        //------------------------------------------
        private bool CheckIfBlogIsAlreadyActivatedOrPreActivated(BlogScrObjEntryV2 blog_so, bool only_check_activated=false)
        {
            // Matches by myId, comparing an asset against UI instances in the activated list and
            // against assets in the pending list.
            if (activatedBlogList.Find(x => x.myId == blog_so.myId) != null)
            {
                if (logBlogRelatedMsg)
                {
                    Debug.Log("blog (id=" + blog_so.myId + ") already activated. No need to be considered.");
                }
                return true;
            }
            // AddOneBlogIntoActivatedList passes true because a blog being activated from the
            // pending list is still in that list at this point. Checking the pending list too
            // would reject every such activation.
            if (only_check_activated) { return false; }
            if (preActivateBlogList.Find(x => x.myId == blog_so.myId) != null)
            {
                if (logBlogRelatedMsg)
                {
                    Debug.Log("blog (id=" + blog_so.myId + ") already pre-activated. No need to be considered.");
                }
                return true;
            }
            return false;
        }

        public bool CheckIfBlogIsActivated(int blog_id)
        {
            return activatedBlogList.Find(x => x.myId == blog_id) != null;
        }
        //------------------------------------------
        private bool AddOneBlogIntoActivatedList(BlogScrObjEntryV2 blog_so, Vector3Int blog_date)
        {
            if (CheckIfBlogIsAlreadyActivatedOrPreActivated(blog_so, true))
            {
                return false;
            }
            // The UI is built before the blog is listed. A null result leaves the list unchanged
            // and returns false.
            BlogMonoEntryV2 blog_mono= ReconstructBlog(blog_so, blog_date);
            if(blog_mono== null){
                return false;
            }
            activatedBlogList.Add(blog_mono);
            if (logBlogRelatedMsg)
            {
                Debug.Log("blog (id=" + blog_so.myId + ") has been activated.");
            }
            return true;
        }
        //---------------------------------------------
        private void AddBlogIntoPreActivateList(BlogScrObjEntryV2 blog_so)
        {
            // Rejects blogs that are already activated or pending, so an id is pending at most
            // once and an activated id is never added here.
            if (CheckIfBlogIsAlreadyActivatedOrPreActivated(blog_so))
            {
                return ;
            }
            
            preActivateBlogList.Add(blog_so);
            Debug.Log("blog (id=" + blog_so.myId + ") has been pre-activated.");
        }
        //---------------------------------------------
        private void CheckAndUpdateEventStateIfNeeded(BlogScrObjEntryV2 blog_so)
        {
            // Only blogs marked as having an event to trigger change state: one attached event is
            // set to the blog's desired state.
            if (!blog_so.HasEventToTrigger) { return; }
            int target_event_id = blog_so.EventId;
            int desired_event_state_id= blog_so.DesiredEventState;
            SetEventState(target_event_id, desired_event_state_id);
        }
        /// <summary>
        /// Only the first attached event with the id is changed. An id with no attached event logs
        /// an error and changes nothing.
        /// </summary>
        private void SetEventState(int event_id, int desired_state)
        {
            foreach (var elem in myAttachedEvents)
            {
                if (elem.EventID == event_id)
                {
                    elem.SetThisEventStatus(desired_state);
                    return;
                }
            }
            Debug.LogError("event-id(" + event_id + ") not defined in blog-manager:" + name); return;
        }
        //-------------------------------------------
        //---------------------------------------------
        //---------------------------------------------
        //---------------------------------------------
        //Functions for saving and loading
        //--------------------------------------------
        public SaveBlogElem[] ExportListOfPreActivatedBlogID()
        {
            // An empty list exports as null rather than an empty array; both load methods treat
            // null as an empty list.
            if (preActivateBlogList.Count == 0)
            {
                return null;
            }
            SaveBlogElem[] preactivated_blogs = new SaveBlogElem[preActivateBlogList.Count];
            for (int i = 0; i < preActivateBlogList.Count; i++)
            {
                preactivated_blogs[i] = new SaveBlogElem(preActivateBlogList[i]);
            }
            return preactivated_blogs;
        }
        //----------------------
        public SaveBlogElem[] ExportListOfActivatedBlogID()
        {
            if (activatedBlogList.Count == 0)
            {
                return null;
            }
            SaveBlogElem[] activated_blogs = new SaveBlogElem[activatedBlogList.Count];
            for (int i = 0; i < activatedBlogList.Count; i++)
            {
                activated_blogs[i] = new SaveBlogElem(activatedBlogList[i]);
            }
            return activated_blogs;
        }
        //------------------------------------------
        public void LoadListOfActivatedBlogsFromSavedData(SaveBlogElem[] saved_blogs)
        {
            // Re-adds each saved blog with its saved date through the normal add path, which skips
            // duplicate ids and ids without a sample. No event state or animation is applied on
            // load.
            activatedBlogList.Clear();
            if (saved_blogs == null) { return; }
            for (int i = 0; i < saved_blogs.Length; i++)
            {
                BlogScrObjEntryV2 blog_so = BlogPoolManager.Instance.GetBlogSOByID(saved_blogs[i].blogId);
                AddOneBlogIntoActivatedList(blog_so, saved_blogs[i].ActivatedDate_v3i);
            }
        }
        /// <summary>
        /// AddBlogIntoPreActivateList skips ids already in the activated list. Loading the
        /// activated list first therefore keeps a blog out of both lists; in the other order, a
        /// blog saved in both would stay pending.
        /// </summary>
        public void LoadListOfPreActivatedBlogsFromSavedData(SaveBlogElem[] saved_blogs)
        {
            preActivateBlogList.Clear();
            if (saved_blogs == null) { return; }
            for (int i = 0; i < saved_blogs.Length; i++)
            {
                BlogScrObjEntryV2 blog_so = BlogPoolManager.Instance.GetBlogSOByID(saved_blogs[i].blogId);
                AddBlogIntoPreActivateList(blog_so);
            }
        }
        //--------------------------------------------
    }
}
