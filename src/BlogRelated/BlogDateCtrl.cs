/*
 * Shows a blog entry's date in a UI Text and keeps the same value as a Vector3Int so it can be
 * read back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BlogRelated
{
    public class BlogDateCtrl : MonoBehaviour
    {
        [SerializeField]
        private Text myDateText;

        private Vector3Int myDate;

        public Vector3Int MyDate
        {
            get
            {
                return (myDate);
            }
        }

        public void SetDateText(Vector3Int temp_date)
        {
            myDate = temp_date;

            // The parts are joined with dashes in x-y-z order without zero padding, e.g. (1, 5, 7)
            // gives "1-5-7".
            string temp_date_string = temp_date.x + "-" + temp_date.y + "-" + temp_date.z;

            myDateText.text = temp_date_string;
        }

        public void UpdateStyleBasedOnLanguagePreference()
        {
        }


    }

}
