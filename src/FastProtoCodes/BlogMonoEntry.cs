/*
 * Builds a blog page at runtime from a BlogScrObjEntry. The container element sizes this object's
 * own RectTransform, and every other element is spawned as a child from the matching sample prefab
 * in ascending sortingOrder. Localizable texts are kept so that UpdateLocalizableContent can
 * reload them, and the date element supplies the date control behind ActivatedDate and
 * SetBlogDate.
 */
using BlogRelated;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FastProtoCodes {
    public class BlogMonoEntry : MonoBehaviour {
        BlogDateCtrl myDateCtrl;
        /// <summary>
        /// myDateCtrl is only set once a DateCtrl element has been spawned, so this property and
        /// SetBlogDate need GenerateBlogFromSOData to have created one.
        /// </summary>
        public Vector3Int ActivatedDate {
            get { return myDateCtrl.MyDate; }
        }
        public void SetBlogDate(Vector3Int ymd) {
            myDateCtrl.SetDateText(ymd);
        }
        [SerializeField] GameObject sampleImage;
        [SerializeField] GameObject sampleLocalizableText;
        [SerializeField] GameObject sampleDateCtrl;
        public int myId;
        List<BlogLocalizableText> myLocalizableTextList;
        /// <summary>
        /// Tracks the elements already spawned, so that elements sharing a sortingOrder are each
        /// spawned once.
        /// </summary>
        List<BlogContentElem> myInstantiatedElems = new List<BlogContentElem>();
        public void GenerateBlogFromSOData(BlogScrObjEntry blog_so) {
            this.myId = blog_so.myId;
            this.myLocalizableTextList = new List<BlogLocalizableText>();
            List<int> sorting_order_list = new List<int>();
            foreach (BlogContentElem temp_elem in blog_so.myElems) {
                if (temp_elem.myElemType == BlogContentElemType.BlogEntityContainer) {
                    RectTransform my_rect_trans = GetComponent<RectTransform>();
                    temp_elem.ExportRectDataToRectTransform(my_rect_trans);
                } else {
                    int temp_order = temp_elem.sortingOrder;
                    sorting_order_list.Add(temp_order);
                }
            }
            // Each pass copies the remaining orders, takes the smallest, spawns one element with
            // it and removes one copy. Example: orders 3, 1, 1 spawn the two order-1 elements
            // first and then the order-3 one, so later siblings are drawn over earlier ones.
            while (sorting_order_list.Count > 0) { //finding min element little by little
                int temp_count = sorting_order_list.Count;
                int[] temp_count_array = new int[temp_count];
                for (int k = 0; k < temp_count; k++) {
                    temp_count_array[k] = sorting_order_list[k];
                }
                int temp_min = Mathf.Min(temp_count_array);
                InstantiateElem(temp_min, blog_so);
                sorting_order_list.Remove(temp_min);
            }
        }
        void InstantiateElem(int sorting_order, BlogScrObjEntry blog_so) {
            foreach (BlogContentElem temp_elem in blog_so.myElems) {
                // Only the first matching element not yet spawned is handled, and each case
                // returns after it, so one call creates at most one object.
                if (temp_elem.sortingOrder == sorting_order && !myInstantiatedElems.Contains(temp_elem)) {
                    myInstantiatedElems.Add(temp_elem);
                    int elem_type = temp_elem.myElemType;
                    switch (elem_type) {
                        case BlogContentElemType.LocalizableText:
                            GameObject instantiated_obj = Instantiate(sampleLocalizableText, this.transform);
                            BlogLocalizableText temp_text_ctrl = instantiated_obj.GetComponent<BlogLocalizableText>();
                            // The text takes its content id, the blog's id and the font size
                            // before loading its content.
                            temp_text_ctrl.contentId = temp_elem.myLocalizableText.contentId;
                            temp_text_ctrl.BlogId = blog_so.myId;
                            temp_text_ctrl.SetFontSize(temp_elem.myLocalizableText.fontSize);
                            temp_text_ctrl.LoadContentFromBlogXMLDataManager();

                            this.myLocalizableTextList.Add(temp_text_ctrl);

                            AssignCommonProperties(instantiated_obj, temp_elem);
                            return;
                        case BlogContentElemType.Image:
                            GameObject temp_image_obj = Instantiate(sampleImage, this.transform);
                            temp_image_obj.GetComponent<Image>().sprite = temp_elem.mySprite;
                            AssignCommonProperties(temp_image_obj, temp_elem);
                            return;
                        case BlogContentElemType.DateCtrl:
                            GameObject temp_datectrl_obj = Instantiate(sampleDateCtrl, this.transform);
                            AssignCommonProperties(temp_datectrl_obj, temp_elem);
                            // The last DateCtrl element spawned becomes the blog's date control.
                            myDateCtrl = temp_datectrl_obj.GetComponent<BlogDateCtrl>();
                            return;
                        // A matching element of any other type is marked as spawned but creates
                        // nothing.
                        default:
                            return;
                    }
                }
            }
            return;
        }
        void AssignCommonProperties(GameObject temp_obj, BlogContentElem temp_elem) {
            RectTransform temp_rect = temp_obj.GetComponent<RectTransform>();
            temp_elem.ExportRectDataToRectTransform(temp_rect, true);
        }

        public void UpdateLocalizableContent() {
            // Reloads each text created by the last GenerateBlogFromSOData call.
            foreach (BlogLocalizableText temp_text_ctrl in this.myLocalizableTextList) {
                temp_text_ctrl.LoadContentFromBlogXMLDataManager();
            }
        }
    }
}
