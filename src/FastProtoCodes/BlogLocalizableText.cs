/*
 * A blog text element that keeps a sentence index (contentId) and fills its UI Text from the blog
 * XML data for the blog given in BlogId. LocalizableTextData is the serializable copy of the
 * element's editor text, index and font size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FastProtoCodes
{
    [System.Serializable]
    public class LocalizableTextData
    {
        public string contentInEditor;
        public int contentId;
        /// <summary>
        /// Kept only when the data is not captured from a live text element.
        /// </summary>
        public int fontSize = 30;
    }

    public class BlogLocalizableText : MonoBehaviour
    {
        public int contentId;

        [SerializeField]
        private Text textContent;

        /// <summary>
        /// An auto-property, so Unity does not serialize it. It starts at 0 and must be set at
        /// runtime before LoadContentFromBlogXMLDataManager.
        /// </summary>
        public int BlogId
        {
            get;
            set;
        }

        public string ContentInEditor
        {
            get
            {
                return (textContent.text);
            }
        }

        private void SetTextContent(string str_content)
        {
            textContent.text = str_content;
        }

        public void SetFontSize(int font_size)
        {
            textContent.fontSize = font_size;
        }

        public int FontSize
        {
            get
            {
                return (textContent.fontSize);
            }
        }

        /// <summary>
        /// An unknown blog or index puts the manager's error string into the text instead of
        /// failing.
        /// </summary>
        public void LoadContentFromBlogXMLDataManager()
        { 
            SetTextContent(BlogRelated.BlogXMLDataManager.Instance.GetBlogSentenceById(BlogId, contentId));
        }

    }

}
