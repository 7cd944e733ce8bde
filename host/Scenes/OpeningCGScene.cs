/*
 * Builds the opening slide scene in one pass: sound effects first, then a canvas of three hidden
 * slides, each with its art, a fade-in/fade-out animator and its own slide controller. Last, the
 * slide array and the Next and Confirm buttons go to one OpenCGCtrl, whose methods the buttons
 * call.
 */
using OpenCGRelated;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host.Scenes
{
    /// <summary>Build index 2: the opening CG slides, shown one by one, with Next and Confirm.</summary>
    public static class OpeningCGScene
    {
        public const int SlideCount = 3;

        public static void Build()
        {
            TitleScene.BuildSoundEfx();
            var canvas = UI("Canvas");
            var ctrl = Add<OpenCGCtrl>(Obj("OpenCGCtrl"));
            var slides = new OpenCGSingleSlideCtrl[SlideCount];
            for (int i = 0; i < SlideCount; i++)
            {
                // Slides start inactive, and names and art keys count from 1, so i = 0 gives
                // "Slide1" with sprite "opening_cg_1".
                var slide = UI("Slide" + (i + 1), canvas.transform, active: false);
                Add<Image>(slide).sprite = Art("opening_cg_" + (i + 1));
                Add<Animator>(slide).controller = new AnimatorController()
                    .On("FadeIn", 1f, ("OnFadeInAnimFinished", null))
                    .On("FadeOut", 1f);
                slides[i] = Add<OpenCGSingleSlideCtrl>(slide);
            }
            Set(ctrl, "mySlideList", slides);
            Set(ctrl, "btnNextSlide", Btn("BtnNextSlide", canvas.transform, "下一页", ctrl.PlayNextSlide).gameObject);
            Set(ctrl, "btnConfirm", Btn("BtnConfirm", canvas.transform, "确定", ctrl.OnConfirmBtnClicked).gameObject);
        }
    }
}
