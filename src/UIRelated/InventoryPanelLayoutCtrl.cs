/*
 * Sets the grid's cell size, spacing and padding from the screen's aspect ratio in Awake, so that
 * four cells fill a 640-unit-wide row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UIRelated
{
    /// <summary>
    /// manage the layout of inventory panel (show how many items to show for each row)
    /// </summary>
    public class InventoryPanelLayoutCtrl : MonoBehaviour
    {
        [SerializeField]
        private GridLayoutGroup myLayoutGroup;

        // Start is called before the first frame update
        void Awake()
        {
            InitializeGridLayoutDimensions();
        }

        // methods----------------------------
        private void InitializeGridLayoutDimensions()
        {
            float width = Screen.width;
            float height = Screen.height;

            // Base size from height over width: 1080x1920 gives 192*1.778/3.1 = 110.1, so pad_y is
            // 22 and the pad rounds to 110.
            float tmp_pad = 192f * height / width / 3.1f;
            float tmp_pad_y = Mathf.Round(0.2f * tmp_pad);
            tmp_pad = Mathf.Round(tmp_pad);

            float tmp_cell_length = Mathf.Min(110f, tmp_pad);
            // Two side paddings plus three gaps use five times 0.2 of what the four cells leave,
            // so a row sums to 640: 4*110 + 3*40 + 2*40.
            float tmp_pad_x = Mathf.Round(.2f * (640f - 4f * tmp_cell_length));

            // Cells are capped at 110, and on taller screens half the excess is added above and
            // below each row: 1080x2340 gives a pad of 134, an extra of 12, and vertical spacing
            // of 27 + 24 = 51.
            float extra_filling = (tmp_pad > 110f ? (.5f * (tmp_pad - 110f)) : 0f);
            myLayoutGroup.cellSize = Vector2.one * tmp_cell_length;
            myLayoutGroup.spacing = new Vector2(tmp_pad_x, tmp_pad_y + 2f * extra_filling);
            myLayoutGroup.padding.top = (int)(tmp_pad_y + extra_filling);
            myLayoutGroup.padding.bottom = (int)(tmp_pad_y + extra_filling);
            myLayoutGroup.padding.left = (int)tmp_pad_x;
            myLayoutGroup.padding.right = (int)tmp_pad_x;
        }
    }
}
