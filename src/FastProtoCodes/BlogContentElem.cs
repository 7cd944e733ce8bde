/*
 * Copies a blog layout element's RectTransform, transform and content into serializable data, and
 * writes the rect data back onto a RectTransform. StoreEditorDataFromRectTransform classifies the
 * element by the component it carries. It checks in a fixed order, stops at the first match, and
 * records the text data or sprite and the sorting order for that type.
 * ExportRectDataToRectTransform restores the layout, optionally with position, scale and rotation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FastProtoCodes
{
    /// <summary>
    /// BlogContentElemType
    /// 0 for BlogEntityContainer;
    /// 1 for DateCtrl;
    /// 2 for LocalizableText;
    /// 3 for Image;
    /// </summary>
    public static class BlogContentElemType
    {
        public const int BlogEntityContainer = 0;

        public const int DateCtrl = 1;

        public const int LocalizableText = 2;

        public const int Image = 3;
    }

    [System.Serializable]
    public class BlogContentElem
    {
        public Vector2 anchoredPosition;
        public Vector2 anchorMax;
        public Vector2 anchorMin;
        public Vector2 offsetMax;
        public Vector2 offsetMin;
        public Vector2 pivot;
        public Vector2 sizeDelta;

        public Vector3 localPos;
        public Vector3 localScale;
        public Quaternion localRotation;

        /// <summary>
        /// 0 for BlogEntityContainer;
        /// 1 for DateCtrl;
        /// 2 for LocalizableText;
        /// 3 for Image;
        /// </summary>
        public int myElemType;

        /// <summary>
        /// Filled only when the element carries a BlogLocalizableText.
        /// </summary>
        public LocalizableTextData myLocalizableText;

        /// <summary>
        /// Filled only for Image elements.
        /// </summary>
        public Sprite mySprite;

        public int sortingOrder;

        /// <summary>
        /// 例如，这是第3个在这个blog里面的elem的话
        /// - 那么对应的sortingOrder应该是13.
        /// 为什么这么做呢？ - 是因为有些elem会重合，
        /// 比如说bg会盖住文字,
        /// 而为了设计方便，又不能把bg放在文字下面做文字的描述，
        /// 这样就会导致bg可以盖住文字的情况。
        /// </summary>
        /// <param name="temp_rect"></param>
        public void StoreEditorDataFromRectTransform(RectTransform temp_rect)
        {
            // Rect and transform values are copied before the type is detected, so they are stored
            // for every element, even one with no known component.
            anchoredPosition = temp_rect.anchoredPosition;
            anchorMax = temp_rect.anchorMax;
            anchorMin = temp_rect.anchorMin;
            offsetMax = temp_rect.offsetMax;
            offsetMin = temp_rect.offsetMin;
            pivot = temp_rect.pivot;
            sizeDelta = temp_rect.sizeDelta;

            localPos = temp_rect.gameObject.transform.localPosition;
            localScale = temp_rect.gameObject.transform.localScale;
            localRotation = temp_rect.gameObject.transform.localRotation;

            // Order matters. The container is tested first and returns without setting
            // sortingOrder, and an element with several of these components is classified by the
            // first one found.
            var blog_container = temp_rect.GetComponent<BlogMonoEntry>();
            if (blog_container != null)
            {
                myElemType = BlogContentElemType.BlogEntityContainer;
                return;
            }

            var temp_dateCtrl = temp_rect.GetComponent<BlogRelated.BlogDateCtrl>();
            if (temp_dateCtrl!=null)
            {
                myElemType = BlogContentElemType.DateCtrl;

                ExtractCommonDataToScriObj(temp_rect);

                return;
            }

            var temp_localizableText = temp_rect.GetComponent<BlogLocalizableText>();
            if (temp_localizableText != null)
            {
                myLocalizableText = new LocalizableTextData();
                myLocalizableText.contentId = temp_localizableText.contentId;
                myLocalizableText.contentInEditor = temp_localizableText.ContentInEditor;
                myLocalizableText.fontSize = temp_localizableText.FontSize;

                myElemType = BlogContentElemType.LocalizableText;

                ExtractCommonDataToScriObj(temp_rect);

                return;
            }

            // If none of the four components is present, myElemType keeps its previous value; on a
            // fresh object that is 0, which reads as BlogEntityContainer.
            var temp_img = temp_rect.GetComponent<Image>();
            if (temp_img != null)
            {
                mySprite = temp_img.sprite;

                myElemType = BlogContentElemType.Image;

                ExtractCommonDataToScriObj(temp_rect);

                return;
            }

        }


        private void ExtractCommonDataToScriObj(RectTransform temp_rect)
        {
            // GetSiblingIndex is zero-based, so the first child gets 10 and the fourth gets 13.
            sortingOrder = temp_rect.GetSiblingIndex() + 10;
        }

        

        /// <summary>
        /// With include_pos false, only anchors, offsets, pivot and size are restored, and
        /// localPosition, scale and rotation are left as they are.
        /// </summary>
        public void ExportRectDataToRectTransform(RectTransform temp_rect, bool include_pos = true)
        {
            temp_rect.anchoredPosition = anchoredPosition;
            temp_rect.anchorMax = anchorMax;
            temp_rect.anchorMin = anchorMin;
            temp_rect.offsetMax = offsetMax;
            temp_rect.offsetMin = offsetMin;
            temp_rect.pivot = pivot;
            temp_rect.sizeDelta = sizeDelta;

            if (include_pos)
            {
                temp_rect.gameObject.transform.localPosition = localPos;
                temp_rect.gameObject.transform.localScale = localScale;
                temp_rect.gameObject.transform.localRotation = localRotation;
            }

        }

    }



}
