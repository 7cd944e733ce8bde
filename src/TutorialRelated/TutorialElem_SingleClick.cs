using System;
using DlgRelated;
using UnityEngine;
using UnityEngine.UI;

namespace TutorialRelated
{
  /////////////////////////////////////////////////////////////////////////////////
  // This script should be attached onto any GameObject that has a collider and
  // requires to be focused onto in turorial. The tutorial can be an arrow aiming
  // at the collider, or a hand indicating that the player should click on the
  // collider.
  /////////////////////////////////////////////////////////////////////////////////
  public class TutorialElem_SingleClick : MonoBehaviour
  {
    /// <summary>
    /// Design resolution means origin at screen centre with pixels scaled by 640 / Screen.width.
    /// </summary>
    private Vector2 areaOfInterestPos;      // in design reso
    private Vector2 areaOfInterestSize;     // in design reso
    [SerializeField]
    private BoxCollider2D worldSpaceCollider = null;
    [SerializeField]
    private RectTransform screenSpaceRect = null;

    public EventHandler onTutorialDoneHandler;

    private enum WorkPhase
    {
      Inactive,
      WaitBeforeLaunch,
      LaunchedAndFollowing,
    };
    private WorkPhase myWorkPhase = WorkPhase.Inactive;
    private bool useDecoGuide = false;
    private bool useResumeWhenDone = false;
    /// <summary>
    /// Counts frames spent in WaitBeforeLaunch; it is reset on every StartMyTutorial call.
    /// </summary>
    private int frameCountBeforeTutorial = 0;


    ///////////////////////////////////     Public     ///////////////////////////////////
    // This triggerer requires others to call StartMyTutorial() after the Start() of this
    // object is done. If not, the resume-after-done checking will cause an error.
    public void StartMyTutorial(bool use_resume_when_done = false, bool use_deco_guide = false)
    {
      frameCountBeforeTutorial = 0;
      useDecoGuide = use_deco_guide;
      useResumeWhenDone = use_resume_when_done;
      // Nothing is shown yet. Update launches the display after the frame delay.
      myWorkPhase = WorkPhase.WaitBeforeLaunch;
    }

    public void SetScreenSpaceRect(RectTransform desired_rect)
    {
      screenSpaceRect = desired_rect;
    }
    ///////////////////////////////    End of Public     ///////////////////////////////



    //////////////////////////////     Private / Protected     //////////////////////////////
    // PropertyTriggered_SingleClick requires the Update() to be called after the Start()
    // of gameobject with TutorialDisplayCtrl. Otherwise, the detection of the trigger will
    // be faulty.
    private void Update()
    {
      if (myWorkPhase == WorkPhase.WaitBeforeLaunch)
      {
        frameCountBeforeTutorial++;
        // Exactly 2 frames, for the reason recorded in TutorialManager.TurnOnTutorialDisplay.
        const int delay_frame_count_for_dispctrl1_starts = 2;
        if (frameCountBeforeTutorial >= delay_frame_count_for_dispctrl1_starts)
        {
          CalculateAreaOfInterestPosAndSize();
          // The first display call always omits the deco guide; later frames use useDecoGuide.
          TutorialManager.Instance.TurnOnTutorialDisplay(areaOfInterestPos, areaOfInterestSize, false);
          myWorkPhase = WorkPhase.LaunchedAndFollowing;
        }
      }
      else if (myWorkPhase == WorkPhase.LaunchedAndFollowing)
      {
        // Recomputed every frame so the highlight follows a moving target.
        CalculateAreaOfInterestPosAndSize();
        TutorialManager.Instance.TurnOnTutorialDisplay(areaOfInterestPos, areaOfInterestSize, useDecoGuide);
      }
    }

    private void CalculateAreaOfInterestPosAndSize()
    {
      // The collider takes priority if both targets are set.
      if (worldSpaceCollider != null)
      {
        Vector2 local_collider_size = worldSpaceCollider.size;
        // Corners come from offset plus transform position with half of the collider's own size on
        // each side.
        Vector2 local_collider_pos = worldSpaceCollider.offset + (Vector2)worldSpaceCollider.transform.position;
        Vector2 local_collider_leftup = local_collider_pos;
        local_collider_leftup.x -= local_collider_size.x * 0.5f;
        local_collider_leftup.y += local_collider_size.y * 0.5f;
        Vector2 local_collider_rightdown = local_collider_pos;
        local_collider_rightdown.x += local_collider_size.x * 0.5f;
        local_collider_rightdown.y -= local_collider_size.y * 0.5f;

        // screen space and resolution system related.
        Vector2 left_up = Camera.main.WorldToScreenPoint(local_collider_leftup);
        Vector2 right_down = Camera.main.WorldToScreenPoint(local_collider_rightdown);
        float scrn_width = Screen.width;
        float scrn_height = Screen.height;
        Vector2 scrn_center = new Vector2(scrn_width * 0.5f, scrn_height * 0.5f);
        left_up = left_up - scrn_center;
        right_down = right_down - scrn_center;
        // Both axes use the width factor to keep the highlight's aspect. For example, at 1280 wide
        // the factor is 0.5, so a corner 200 px right of centre becomes 100.
        float scaleF_width = 640f / scrn_width;      // in our design resolution system, 640 wide is the standard for scale calculation
        float scaleF_height = 1136f / scrn_height;    // in our design resolution system, 1136 high is the standard for scale calculation
        left_up.x *= scaleF_width;
        left_up.y *= scaleF_width;      // yese. use the same factor
        right_down.x *= scaleF_width;
        right_down.y *= scaleF_width;

        areaOfInterestPos = 0.5f * (left_up + right_down);
        areaOfInterestSize.x = right_down.x - left_up.x;
        // Screen y grows upward, so left_up.y minus right_down.y gives a positive height.
        areaOfInterestSize.y = left_up.y - right_down.y;
      }
      else if (screenSpaceRect != null)
      {
        // screen space and resolution system related.
        Vector2 left_up = Camera.main.WorldToScreenPoint(screenSpaceRect.position);
        float scrn_width = Screen.width;
        float scrn_height = Screen.height;
        Vector2 scrn_center = new Vector2(scrn_width * 0.5f, scrn_height * 0.5f);
        left_up = left_up - scrn_center;
        float scaleF_width = 640f / scrn_width;      // in our design resolution system, 640 wide is the standard for scale calculation
        left_up.x *= scaleF_width;
        left_up.y *= scaleF_width;      // yese. use the same factor
        areaOfInterestPos = left_up;

        // Rect size is used without the resolution scale and is enlarged by 20%, so 100x50 becomes
        // 120x60.
        areaOfInterestSize = screenSpaceRect.rect.size;
        const float extra_ring_width = 1.2f;
        areaOfInterestSize.x *= extra_ring_width;
        areaOfInterestSize.y *= extra_ring_width;
      }
    }

    /// <summary>
    /// Has the EventHandler signature so it can be attached directly to UI events. The phase goes
    /// inactive first so Update stops redrawing the hidden display, and listeners are told last so
    /// they can chain the next tutorial.
    /// </summary>
    public void OnMyTutorialDone(object sender, EventArgs e)
    {
      Debug.Log("tutorial done in " + this.name);
      myWorkPhase = WorkPhase.Inactive;
      TutorialManager.Instance.OnTutorialHandClicked(useResumeWhenDone);
      onTutorialDoneHandler?.Invoke(this, EventArgs.Empty);
    }
    ///////////////////////////////    End of Private / Protected     ///////////////////////////////

  }
}
