using BlogRelated;
using InventoryRelated;
using UnityEngine;
using static Host.SceneKit;

namespace Host.Scenes
{
    /// <summary>
    /// The handbook's blog: one asset (conditions) and one prefab (the page, with its date and text) per entry, under
    /// the Resources paths BlogPoolManager loads; the pages carry the lines of src/Assets/Resources/XMLdata/BlogData_CN.xml.
    /// </summary>
    public static class BlogScene
    {
        public const int DayZeroBlog = 1, QuietDayBlog = 2, TeaBlog = 3, WindBellBlog = 4, NewYearBlog = 5;
        /// <summary>The day the festival entry comes with.</summary>
        public static readonly Vector3 NewYear = new Vector3(2027, 1, 1);

        static BlogScrObjEntryV2[] dailyOrder;

        /// <summary>The entries: the first day's and a quiet day's (daily, in that order), tea with Tuanzi (event 50 at 1), Baobao's wind bell (item 6) and new year (a festival).</summary>
        public static void Register()
        {
            // the pages' text, as the game's own loader reads BlogData_CN
            var lines = new XMLDataLoaderRelated.BlogXMLDataLoader();
            lines.LoadBLogXMLData("BlogData_CN");
            var windBell = (Item)Resources.Load("ItemPool/item_wind_bell", typeof(Item));
            dailyOrder = new[] { Blog(DayZeroBlog, lines, daily: true), Blog(QuietDayBlog, lines, daily: true) };
            Blog(TeaBlog, lines, events: new[] { new BlogEventRelatedCondition { triggerEventCondition = DialogueScene.Condition(DialogueScene.EventTeaWithTuanzi, 1) } });
            Blog(WindBellBlog, lines, items: new[] { Set(new BlogItemRelatedCondition(), "requiredItem", windBell) });
            Blog(NewYearBlog, lines, festival: NewYear);
        }

        /// <summary>The blog activation's data in the scene: the daily order and the events its sensor watches.</summary>
        public static void Build(BlogActivationManager blogs)
        {
            Add<BlogXMLDataManager>(Obj("BlogXMLDataManager"));
            Set(blogs, "dailyBlogOrder", dailyOrder);
            Set(blogs, "myEventSensor", StoryScene.Sensor(blogs.gameObject, DialogueScene.EventTeaWithTuanzi, 1));
        }

        static BlogScrObjEntryV2 Blog(int id, XMLDataLoaderRelated.BlogXMLDataLoader lines, bool daily = false,
            BlogEventRelatedCondition[] events = null, BlogItemRelatedCondition[] items = null, Vector3? festival = null)
        {
            var so = ScriptableObject.CreateInstance<BlogScrObjEntryV2>();
            so.name = "Blog" + id;
            so.myId = id;
            var festivalCondition = new BlogFestivalTimeCondition();
            Set(festivalCondition, "activateDate", festival ?? Vector3.zero);
            Set(festivalCondition, "isFestivalBlog", festival != null);
            Set(so, "myCondition", new BlogCondition
            {
                blogEventConditions = events ?? new BlogEventRelatedCondition[0],
                blogNpcConditions = new BlogNpcRelatedCondition[0],
                itemConditions = items ?? new BlogItemRelatedCondition[0],
                festivalTimeCondition = festivalCondition,
                isDailyBlog = daily,
            });
            Set(so, "myEventToTrigger", new BlogTriggerEvent());
            Resources.Register("BlogScrObjPool/" + so.name, so);

            // the page: its date and its text
            var page = UI("BlogPage" + id, GameAssets.PrefabRoot);
            var entry = Add<BlogMonoEntryV2>(page);
            entry.myId = id;
            var date = Add<BlogDateCtrl>(UI("Date", page.transform));
            Set(date, "myDateText", Label("BlogDate", date.transform, ""));
            Set(entry, "myDateCtrl", date);
            Set(entry, "myTextList", new[] { Label("BlogText", page.transform, lines.GetBlogXMLDataById(id).BlogSenList[0]) });
            Resources.Register("BlogMonoPool/" + page.name, page);
            return so;
        }
    }
}
