/*
 * Singleton that loads blog sentence text from an XML data file in Start and serves single
 * sentences by blog ID and sentence index. Failed lookups return readable error strings instead of
 * throwing, so missing data shows up as text on screen.
 */
using UnityEngine;

using XMLDataLoaderRelated;

namespace BlogRelated
{
    public class BlogXMLDataManager : MonoBehaviour
    {
        public static BlogXMLDataManager Instance
        {
            get;
            private set;
        }

            private BlogXMLDataLoader myBlogXmlLoader;

        private int loadState = -1; //<0:not load ok; >=0:load ok

        /// <summary>
        /// A second copy destroys its GameObject; the data itself is loaded later, in Start.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                if (Instance != this)
                {
                    Destroy(gameObject);
                }
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            //===data load===
            myBlogXmlLoader = new BlogXMLDataLoader();

            var xml_file_keyname = "BlogData_CN";
            
            if (xml_file_keyname != null)
            {
                // The loader's return value becomes loadState and is checked just below.
                loadState = myBlogXmlLoader.LoadBLogXMLData(xml_file_keyname);
            }
            else
            {
                Debug.LogError("xml file name string is NULL in " + this.name);
            }

            if (loadState < 0)
            {
                Debug.LogError("error state (" + loadState.ToString() + ") in Dlg-xml-data-manager: cannot find xml file (" + xml_file_keyname + ")");
            }
            //==============

        }

        

        public void ReloadDataOnLanguageChanged()
        {
            
        }

        /// <summary>
        /// Callable only after Start, because the loader is created there and myBlogXmlLoader is
        /// null until then.
        /// </summary>
        public string GetBlogSentenceById(int blog_id, int sen_id)
        {
            var blog_xml = myBlogXmlLoader.GetBlogXMLDataById(blog_id);

            if (blog_xml == null)
            {
                return ("error_canot_find_Blog(" + blog_id.ToString() + ")");
            }

            // An index past the end returns an error string, e.g. sentence 3 of a blog that has 3
            // sentences; sen_id must not be negative.
            if (blog_xml.BlogSenList.Count <= sen_id)
            {
                return ("error_canot_find_BlogSen(" + blog_id.ToString() + ")-(" + sen_id.ToString() + ")");
            }

            return (blog_xml.BlogSenList[sen_id]);
        }



    }

}
