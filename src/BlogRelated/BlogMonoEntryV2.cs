/*
 * Runtime view of one blog entry. It passes its date to the date control and fills its Text fields
 * from the XML sentence table, using each Text's array position as the sentence index for this
 * blog's ID.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BlogRelated
{
    public class BlogMonoEntryV2 : MonoBehaviour
    {
        [SerializeField]
        private BlogDateCtrl myDateCtrl;

        [SerializeField]
        private Text[] myTextList;

        public int myId;

        /// <summary>
        /// Returns whatever date SetBlogDate last set, or (0,0,0) before the first call.
        /// </summary>
        public Vector3Int ActivatedDate
        { 
            get
            {
                return (myDateCtrl.MyDate);
            }
        }

        public void SetBlogDate(Vector3Int ymd)
        {
            myDateCtrl.SetDateText(ymd);
        }

        public void UpdateLocalizableContent()
        {
            // Text i gets sentence i of blog myId, so the order of myTextList in the prefab must
            // match the sentence order in the data.
            for (int i = 0; i < myTextList.Length; i++)
            {
                myTextList[i].text = BlogXMLDataManager.Instance.GetBlogSentenceById(myId, i);
            }
        }
    }

}
