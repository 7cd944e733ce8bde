/*
 * Shows a tutorial mask in which four boards cover the canvas around a rectangular area of
 * interest, plus a hand-guide animation. TurnOnTutorialDisplay sizes and places the area rectangle
 * from a centre and a size. It then sets each board's offsets so its inner edge meets an edge of
 * the area, and enables all five rects. Awake hides everything at start. The layout math assumes a
 * canvas 640 units wide, centred on the origin.
 */
using UnityEngine;
using UnityEngine.UI;
using CustomDecorationRelated;

namespace TutorialRelated {
    public class TutorialDisplayCtrl : MonoBehaviour
    {
        [SerializeField]
        private RectTransform rectLeftBoard;
        [SerializeField]
        private RectTransform rectTopBoard;
        [SerializeField]
        private RectTransform rectRightBoard;
        [SerializeField]
        private RectTransform rectBottomBoard;
        [SerializeField]
        private RectTransform rectAreaOfInterest;
        [SerializeField]
        private Animator handAnimCtrl;

        void Awake()
        {
            this.SetEnableTutorialDisplay(false);
        }

        /// <summary>
        /// Only true fires the "DecoGuide" animator trigger; false does nothing.
        /// </summary>
        public void StartHandGuideAnim(bool use_deco_guide)
        {
            if(use_deco_guide)
            {
                this.handAnimCtrl.SetTrigger("DecoGuide");
            }
        }

        public void TurnOnTutorialDisplay(Vector2 editor_aoi_center, Vector2 editor_aoi_size)
        {
            // we can get an area-of-interest display rectangle here by settling up offsets
            float canvasRectHalfWidth = 320f;

            float display2D_width = Screen.width;
            float display2D_height = Screen.height;

            // half height of the canvas, keeping the screen's aspect ratio
            float canvasRectHalfHeightInScreenLength = canvasRectHalfWidth / display2D_width * display2D_height;

            var cur_aoi_half_width = editor_aoi_size.x / 2;
            var cur_aoi_half_height = editor_aoi_size.y / 2;
            var aoiCenter_x = editor_aoi_center.x;
            var aoiCenter_y = editor_aoi_center.y;

            Vector2 aoi_display_size = Vector2.zero;
            // Doubling the halves gives back editor_aoi_size unchanged.
            aoi_display_size.x = 2f * cur_aoi_half_width;
            aoi_display_size.y = 2f * cur_aoi_half_height;

            Vector2 retAnchoredPos = Vector2.zero;
            retAnchoredPos.x = aoiCenter_x;
            retAnchoredPos.y = aoiCenter_y;

            this.rectAreaOfInterest.sizeDelta = aoi_display_size;
            // The centre is applied as a local position, so it is relative to the parent's pivot.
            this.rectAreaOfInterest.localPosition = retAnchoredPos;

            // all the 2d position & size is in pixel
            #region TopBoard cut diagram
            // aaaaaaaaaaaaa
            // bbbbbbbbbbbbb
            // bbbbccccccccc
            // bbbbccccccccc
            // bbbbccccccccc
            // dddddddddddddd
            // dddddddddddddd
            #endregion
            
            Vector2 LeftBoard_anchorMinExt = Vector2.zero;
            // Pulls the left board's right edge in by 320 - cx + hw. With cx=0 and hw=50 that is
            // 370, so on a full-width stretch the edge lands at 320-370 = -50, the area's left
            // side.
            LeftBoard_anchorMinExt.x = canvasRectHalfWidth - aoiCenter_x + cur_aoi_half_width;
            LeftBoard_anchorMinExt.y = 0;
            this.rectLeftBoard.offsetMax = (-1)* LeftBoard_anchorMinExt;
            this.rectLeftBoard.offsetMin = Vector2.zero;

            Vector2 RightBoard_anchorMinExt = Vector2.zero;
            // Pushes the right board's left edge in by 320 + cx + hw. With cx=0 and hw=50 the edge
            // lands at -320+370 = 50, the area's right side.
            RightBoard_anchorMinExt.x = canvasRectHalfWidth + aoiCenter_x + cur_aoi_half_width;
            RightBoard_anchorMinExt.y = 0;
            this.rectRightBoard.offsetMax =Vector2.zero;
            this.rectRightBoard.offsetMin=RightBoard_anchorMinExt ;

            Vector2 TopBoard_anchorMinExt = Vector2.zero;
            Vector2 TopBoard_anchorMaxExt = Vector2.zero;
            // The top board spans only the area's width: with cx=0 and hw=50 its right edge is at
            // 320-270 = 50 and its left edge at -320+270 = -50.
            TopBoard_anchorMinExt.x = canvasRectHalfWidth - aoiCenter_x - cur_aoi_half_width;
            TopBoard_anchorMinExt.y = 0;
           
            TopBoard_anchorMaxExt.x = canvasRectHalfWidth + aoiCenter_x - cur_aoi_half_width;
            // The bottom edge lands at -H + (H + cy + hh) = cy + hh, which is the top of the area.
            TopBoard_anchorMaxExt.y = canvasRectHalfHeightInScreenLength + aoiCenter_y + cur_aoi_half_height;

            this.rectTopBoard.offsetMax = (-1) * TopBoard_anchorMinExt;
            this.rectTopBoard.offsetMin = TopBoard_anchorMaxExt;

            Vector2 BottomBoard_anchorMinExt = Vector2.zero;
            Vector2 BottomBoard_anchorMaxExt = Vector2.zero;
            BottomBoard_anchorMinExt.x = canvasRectHalfWidth - aoiCenter_x - cur_aoi_half_width;
            // The top edge lands at H - (H - cy + hh) = cy - hh, which is the bottom of the area,
            // while x matches the top board.
            BottomBoard_anchorMinExt.y = canvasRectHalfHeightInScreenLength - aoiCenter_y + cur_aoi_half_height;

            
            BottomBoard_anchorMaxExt.x = canvasRectHalfWidth + aoiCenter_x - cur_aoi_half_width;
            BottomBoard_anchorMaxExt.y = 0;
            this.rectBottomBoard.offsetMax = (-1) * BottomBoard_anchorMinExt;
            this.rectBottomBoard.offsetMin = BottomBoard_anchorMaxExt;

            this.SetEnableTutorialDisplay(true);
        }

        /// <summary>
        /// Turns all five rects on or off together; the hand animator is left as it is.
        /// </summary>
        public void SetEnableTutorialDisplay(bool is_enable)
        {
            this.rectLeftBoard.gameObject.SetActive(is_enable);
            this.rectTopBoard.gameObject.SetActive(is_enable);
            this.rectRightBoard.gameObject.SetActive(is_enable);
            this.rectBottomBoard.gameObject.SetActive(is_enable);
            this.rectAreaOfInterest.gameObject.SetActive(is_enable);
        }
    }
}
