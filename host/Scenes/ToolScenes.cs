using BlogRelated;
using DlgRelated;
using FastProtoCodes;
using UnityEngine.UI;
using UnityEngine;
using static Host.SceneKit;

namespace Host.Scenes
{
    /// <summary>
    /// The developers' tool scenes, outside the game's build list: the host loads one instead of the title when asked
    /// (--tool NAME), so the game's own scenes stay as they are.
    /// </summary>
    public static class ToolScenes
    {
        public const int NpcRecorderIndex = 10, BlogEditorIndex = 11;

        /// <summary>The NPC collider recorder: an NPC whose outline was drawn in the scene, the NPC data asset it is stored in, and a sample NPC to spawn.</summary>
        public static void NpcRecorder()
        {
            MainCamera();

            var data = ScriptableObject.CreateInstance<NPCData>();
            data.name = "TuanziData";
            data.MyId = DialogueScene.Tuanzi;
            data.MySpriteInScene = Art("npc_tuanzi");
            data.MyColliderPoints = new Vector2[0];

            var drawn = Obj("NpcTestObj");
            Add<PolygonCollider2D>(drawn).points = new[] { new Vector2(-0.4f, 0f), new Vector2(0.4f, 0f), new Vector2(0.3f, 1.1f), new Vector2(-0.3f, 1.1f) };
            Add<SpriteRenderer>(drawn).sprite = data.MySpriteInScene;

            var sample = Obj("NpcSample", GameAssets.PrefabRoot);
            Add<PolygonCollider2D>(sample);
            Add<SpriteRenderer>(sample);

            var recorder = Add<NPCDataRecorder>(Obj("NPCDataRecorder"));
            recorder.npcDataToBeRecorded = data;
            recorder.npcTestObj = drawn;
            recorder.npcSample = sample;
        }
    

        /// <summary>
        /// The blog editor: a page laid out in the scene (its date, a text that takes sentence 0 of blog 1, a photo), the
        /// blog asset it is stored in and read back from, and the sample pieces a page is rebuilt from.
        /// </summary>
        public static void BlogEditor()
        {
            MainCamera();
            Add<BlogXMLDataManager>(Obj("BlogXMLDataManager"));
            var canvas = UI("Canvas");

            var page = UI("BlogForEdit", canvas.transform);
            Add<BlogMonoEntry>(page).myId = BlogScene.DayZeroBlog;
            page.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 700);
            var date = Add<BlogDateCtrl>(UI("Date", page.transform));
            Set(date, "myDateText", Label("DateText", date.transform, "2021-10-20"));
            date.transform.localPosition = new Vector3(-150, 300, 0);
            var text = Add<BlogLocalizableText>(UI("Text", page.transform));
            Set(text, "textContent", Label("Content", text.transform, "第一天"));
            text.transform.localPosition = new Vector3(0, 100, 0);
            var photo = Add<Image>(UI("Photo", page.transform));
            photo.sprite = Art("blog_photo_yard");
            photo.transform.localPosition = new Vector3(0, -200, 0);

            var sampleImage = UI("SampleImage", GameAssets.PrefabRoot);
            Add<Image>(sampleImage);
            var sampleText = UI("SampleText", GameAssets.PrefabRoot);
            Set(Add<BlogLocalizableText>(sampleText), "textContent", Label("Content", sampleText.transform, ""));
            var sampleDate = UI("SampleDate", GameAssets.PrefabRoot);
            Set(Add<BlogDateCtrl>(sampleDate), "myDateText", Label("DateText", sampleDate.transform, ""));
            var sample = Add<BlogMonoEntry>(UI("SampleBlog", GameAssets.PrefabRoot));
            Set(sample, "sampleImage", sampleImage);
            Set(sample, "sampleLocalizableText", sampleText);
            Set(sample, "sampleDateCtrl", sampleDate);

            var blog = ScriptableObject.CreateInstance<BlogScrObjEntry>();
            blog.name = "EditedBlog";
            blog.myId = BlogScene.DayZeroBlog;
            blog.myElems = new BlogContentElem[0];
            var editor = Add<FastProtoCodes.BlogEditor>(Obj("BlogEditor"));
            editor.blogWriteDestination = blog;
            editor.blogReadSource = blog;
            editor.blogMonoForEdit = page;
            editor.sampleBlogMono = sample;
            editor.blogHolder = UI("BlogHolder", canvas.transform).transform;
        }
    }
}
