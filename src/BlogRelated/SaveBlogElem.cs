/*
 * Serializable save record for one blog entry, holding its id and activation date. It can be built
 * from a scene entry, which copies that entry's year/month/day vector, or from a scriptable-object
 * entry, which gets a default date. ActivatedDate_v3i turns the stored date back into a
 * year/month/day vector.
 */
using System;
using UnityEngine;

namespace BlogRelated
{
    [System.Serializable]
    public class SaveBlogElem
    {
        public int blogId;
        public DateTime activatedDate;

        public SaveBlogElem()
        {

        }

        public SaveBlogElem(BlogMonoEntryV2 blog_mono)
        {
            this.blogId = blog_mono.myId;
            var date_v3i = blog_mono.ActivatedDate;
            // x, y and z are read as year, month and day, so a zero or out-of-range part makes the
            // DateTime constructor throw ArgumentOutOfRangeException.
            this.activatedDate = new DateTime(date_v3i.x, date_v3i.y, date_v3i.z);
        }

        public SaveBlogElem(BlogScrObjEntryV2 blog_so)
        {
            this.blogId = blog_so.myId;
            // new DateTime() is DateTime.MinValue (year 1, January 1), so ActivatedDate_v3i then
            // returns (1,1,1).
            this.activatedDate = new DateTime();
        }

        public Vector3Int ActivatedDate_v3i
        {
            get
            {
                var refRetVal = Vector3Int.zero;
                refRetVal.x = activatedDate.Year;
                refRetVal.y = activatedDate.Month;
                refRetVal.z = activatedDate.Day;
                return refRetVal;
            }
        }
    }
}
