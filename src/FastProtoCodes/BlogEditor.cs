/*
 * Editor-time helper for blog layouts: pressing Space saves the RectTransforms under
 * blogMonoForEdit into blogWriteDestination, and pressing G builds a fresh BlogMonoEntry under
 * blogHolder from blogReadSource. The holder is hidden at start whenever this object is active, so
 * rebuilt blogs stay out of view until it is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FastProtoCodes {
    public class BlogEditor : MonoBehaviour {
        public BlogScrObjEntry blogWriteDestination;
        public BlogScrObjEntry blogReadSource;
        public GameObject blogMonoForEdit;
        public BlogMonoEntry sampleBlogMono;
        public Transform blogHolder;
        void Start() {
            if (this.gameObject.activeSelf) {
                blogHolder.gameObject.SetActive(false);
            }
        }
        void Update() {
            if (Input.GetKeyDown(KeyCode.Space)) {
                StoreDataToScriptableObject(blogWriteDestination);
            }
            if (Input.GetKeyDown(KeyCode.G)) {
                ReconstructBlog(blogReadSource);
            }
        }
        void ReconstructBlog(BlogScrObjEntry blog_so) {
            BlogMonoEntry temp_blog_mono = Instantiate(sampleBlogMono, blogHolder);
            temp_blog_mono.GenerateBlogFromSOData(blog_so);
            temp_blog_mono.SetBlogDate(new Vector3Int(2021, 10, 20));
        }
        void StoreDataToScriptableObject(BlogScrObjEntry blog_so) {
            // Includes blogMonoForEdit's own RectTransform and its active children, in hierarchy
            // order. Each one becomes one element, and the stored array keeps that order.
            RectTransform[] temp_rect_trans_array = blogMonoForEdit.GetComponentsInChildren<RectTransform>();
            List<BlogContentElem> blog_elem_list = new List<BlogContentElem>();
            foreach (RectTransform temp_rect_trans in temp_rect_trans_array) {
                BlogContentElem temp_elem = new BlogContentElem();
                temp_elem.StoreEditorDataFromRectTransform(temp_rect_trans);
                blog_elem_list.Add(temp_elem);
            }
            int temp_list_count = blog_elem_list.Count;
            BlogContentElem[] temp_elem_array = new BlogContentElem[temp_list_count];

            for (int k = 0; k < temp_list_count; k++) {
                temp_elem_array[k] = blog_elem_list[k];
            }
            blog_so.myElems = temp_elem_array;
            Debug.Log("blog storing done");
        }
    }
}
