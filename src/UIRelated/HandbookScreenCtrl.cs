/*
 * Sizes the handbook viewport to a 10:18 shape that fits a 640-unit-wide reference screen inside
 * fixed margins, and scales the scroll content to match.
 */
using UnityEngine;

namespace UIRelated
{
    public class HandbookScreenCtrl : MonoBehaviour
    {
        [SerializeField]
        private float desiredRatioW = 10f;
        [SerializeField]
        private float desiredRatioH = 18f;

        [SerializeField]
        private float verticalHalfMargin = 150f;
        [SerializeField]
        private float horizontalHalfMargin = 50f;

        [SerializeField]
        private RectTransform myRectTrans;

        [SerializeField]
        private RectTransform rectScroll;
        [SerializeField]
        private float scaleToScroll = .9f;

        // Start is called before the first frame update
        void Start()
        {
            InitializeViewportSizeAndPos();
        }

        private void InitializeViewportSizeAndPos()
        {
            float width = Screen.width;
            float height = Screen.height;

            // Screen height in 640-wide units, minus margins, per ratio unit. On 1080x1920:
            // 640*1920/1080 = 1137.8, minus 300 gives 837.8, and over 18 gives 46.5. Width gives
            // (640-100)/10 = 54, so height wins and the viewport is about 465x838.
            float scale_h = (640f * height / width - verticalHalfMargin * 2f) / desiredRatioH;
            float scale_w = (640f - horizontalHalfMargin * 2f) / desiredRatioW;
            float scale_actual = Mathf.Min(scale_h, scale_w);

            float actual_w = desiredRatioW * scale_actual;
            float actual_h = desiredRatioH * scale_actual;
            // 540 is the viewport width when width is the limit, where the scroll scale is 1
            // before scaleToScroll. On 1080x1920 it is 465.4/540 = 0.86, and times 0.9 gives 0.78.
            float scrollScale = actual_w / 540f;

            myRectTrans.localPosition = Vector3.zero;
            myRectTrans.sizeDelta = new Vector2(actual_w, actual_h);
            rectScroll.localScale = Vector3.one * (scrollScale * scaleToScroll);
        }

    }
}
