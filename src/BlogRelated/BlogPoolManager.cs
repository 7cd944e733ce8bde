/*
 * Singleton that loads every blog definition asset and every blog prefab from Resources during
 * Awake and indexes each by its myId. It then answers ID lookups and filtered searches. The
 * definitions (BlogScrObjEntryV2) answer the item, event, daily and festival queries. The prefabs
 * (BlogMonoEntryV2) are the samples that presenters instantiate. Both dictionaries are filled
 * before anything else can use Instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BlogRelated
{
    public class BlogPoolManager : MonoBehaviour
    {
        public static BlogPoolManager Instance
        { 
            get;
            private set;
        }

        private Dictionary <int,BlogScrObjEntryV2> blogScrObjSet;
        private Dictionary<int, BlogMonoEntryV2> blogMonoSet;

        /// <summary>
        /// The first instance becomes Instance and a later one destroys its GameObject; the load
        /// below then runs in either case.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            LoadAllBlogsFromResources();
        }

        private void LoadAllBlogsFromResources()
        { 
            // Dictionary.Add throws on a repeated key, so myId must be unique among the assets in
            // this pool.
            var temp_objs = Resources.LoadAll("BlogScrObjPool", typeof(BlogScrObjEntryV2));
            blogScrObjSet = new Dictionary<int, BlogScrObjEntryV2>();

            for (int i = 0; i < temp_objs.Length; i++)
            {
                var temp_instance = temp_objs[i] as BlogScrObjEntryV2;
                blogScrObjSet.Add(temp_instance.myId, temp_instance);
            }


            // The same uniqueness rule applies to the prefab pool; these entries are what
            // GetBlogSampleById returns.
            temp_objs = Resources.LoadAll("BlogMonoPool", typeof(BlogMonoEntryV2));
            blogMonoSet = new Dictionary<int, BlogMonoEntryV2>();

            for (int i = 0; i < temp_objs.Length; i++)
            {
                var temp_instance = temp_objs[i] as BlogMonoEntryV2;
                blogMonoSet.Add(temp_instance.myId, temp_instance);
            }

            Debug.Log("Loaded: " + blogScrObjSet.Count + 
                " blog-so from BlogScrObjPool, " + 
                blogMonoSet.Count + " blog-mono from BlogMonoPool");
        }

        /// <summary>
        /// Logs an error and returns null for an unknown ID, so callers must handle null.
        /// </summary>
        public BlogScrObjEntryV2 GetBlogSOByID(int blog_id)
        {

            if (blogScrObjSet.TryGetValue(blog_id, out BlogScrObjEntryV2 value))
            {
                return (value);
            }
            else
            {
                Debug.LogError("issues when finding blog-so:" + blog_id);
                return (null);
            }
        }

        /// <summary>
        /// A linear scan over all definitions; the list is empty when nothing matches, and its
        /// order follows the dictionary's enumeration.
        /// </summary>
        public List<BlogScrObjEntryV2> FindAllBlogsRelevantToItem(int item_id)
        {
            var temp_ans_set = new List<BlogScrObjEntryV2>();

            foreach (KeyValuePair<int, BlogScrObjEntryV2> item in blogScrObjSet)
            {
                if (item.Value.CheckIfIsRelatedToItem(item_id))
                {
                    temp_ans_set.Add(item.Value);
                }
            }

            return(temp_ans_set);
        }

        public List<BlogScrObjEntryV2> FindAllBlogsRelevantToEvent(int event_id)
        {
            var temp_ans_set = new List<BlogScrObjEntryV2>();

            foreach (KeyValuePair<int, BlogScrObjEntryV2> item in blogScrObjSet)
            {
                if (item.Value.CheckIfIsRelatedToEvent(event_id))
                {
                    temp_ans_set.Add(item.Value);
                }
            }

            return (temp_ans_set);
        }


        /// <summary>
        /// A blog is included when it is daily or flagged as festival, whether or not today is its
        /// festival date.
        /// </summary>
        public List<BlogScrObjEntryV2> FindAllDailyAndFestivalBlogs()
        {
            var temp_ans_set = new List<BlogScrObjEntryV2>();

            Debug.Log("finding daily blog. origin set count:" + blogScrObjSet.Count);

            foreach (KeyValuePair<int, BlogScrObjEntryV2> item in blogScrObjSet)
            {
                if (item.Value.IsDailyBlog || item.Value.IsFestivalBlog)
                {
                    temp_ans_set.Add(item.Value);
                }
            }

            return (temp_ans_set);
        }

        /// <summary>
        /// Returns the prefab asset itself, not an instance; NewBlogAnimManager instantiates it
        /// before use.
        /// </summary>
        public BlogMonoEntryV2 GetBlogSampleById(int blog_id)
        {
            if (blogMonoSet.TryGetValue(blog_id, out BlogMonoEntryV2 value))
            {
                return (value);
            }
            else
            {
                Debug.LogError("issues when finding blog-mono:" + blog_id);
                return (null);
            }
        }

    }

}
