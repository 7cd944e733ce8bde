using System.Linq;
using System.Xml.Linq;
using BlogRelated;
using GameEventRelated;
using InventoryRelated;
using UnityEngine;
using UnityEngine.UI;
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
            var text = System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "XMLdata", "BlogData_CN.xml"));
            var lines = XDocument.Parse(text).Root.Elements().ToDictionary(b => (int)b.Attribute("BlogID"), b => b.Elements().First().Value);
            var windBell = (Item)Resources.Load("ItemPool/item_wind_bell", typeof(Item));
            dailyOrder = new[] { Blog(DayZeroBlog, lines, daily: true), Blog(QuietDayBlog, lines, daily: true) };
            Blog(TeaBlog, lines, events: new[] { Condition(DialogueScene.EventTeaWithTuanzi, 1) });
            Blog(WindBellBlog, lines, items: new[] { Set(new BlogItemRelatedCondition(), "requiredItem", windBell) });
            Blog(NewYearBlog, lines, festival: NewYear);
        }

        /// <summary>The blog activation's data in the scene: the daily order and the events its sensor watches.</summary>
        public static void Build(BlogActivationManager blogs)
        {
            Add<BlogXMLDataManager>(Obj("BlogXMLDataManager"));
            Set(blogs, "dailyBlogOrder", dailyOrder);
            var sensor = Add<GameEventSensor>(blogs.gameObject);
            sensor.eventWatchList = new[] { new GameEventSensor.WatchEventCondition { eventID = DialogueScene.EventTeaWithTuanzi, desiredConditions = new[] { 1 } } };
            Set(blogs, "myEventSensor", sensor);
        }

        static BlogEventRelatedCondition Condition(int eventId, int state)
        {
            var c = (EventCondition)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(EventCondition));
            c.EventID = eventId;
            c.DesiredStatus = state;
            return new BlogEventRelatedCondition { triggerEventCondition = c };
        }

        static BlogScrObjEntryV2 Blog(int id, System.Collections.Generic.Dictionary<int, string> lines, bool daily = false,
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
            Set(entry, "myTextList", new[] { Label("BlogText", page.transform, lines[id]) });
            Resources.Register("BlogMonoPool/" + page.name, page);
            return so;
        }
    }
}
