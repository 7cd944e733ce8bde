using DlgRelated;
using UnityEngine;
using UnityEngine.UI;

namespace TutorialRelated
{
  /////////////////////////////////////////////////////////////////////////////////
  // This script should be attached onto a gameobject in the Welcome scene. 
  // This class handles Calling action to TutorialDisplayCtrl. It is a
  // singleton because we want to ensure all tutorial events share the same object.
  // There can be only **ONE** tutorial at one moment.
  /////////////////////////////////////////////////////////////////////////////////
  public class TutorialManager : MonoBehaviour
  {
    public static TutorialManager Instance { get; private set; }

    [SerializeField]
    private TutorialDisplayCtrl myDisplayCtrl = null;



    ///////////////////////////////     Public     ///////////////////////////////
    ///////////////////////////////    End of Public     ///////////////////////////////



    //////////////////////////////     Private / Protected     //////////////////////////////
    private void Awake()
    {
      // The first instance is kept and later copies are destroyed, so all tutorials share one
      // display.
      if (Instance == null)
      {
        Instance = this;  // In first scene, make us the singleton.
      }
      else if (Instance != this)
      {
        Destroy(gameObject);  // On reload, singleton already set, so destroy duplicate.
      }
    }

    private void Start()
    {
      // The display stays hidden until the first TurnOnTutorialDisplay call.
      myDisplayCtrl.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called every frame while a tutorial follows its target. Each call reactivates the display,
    /// repositions it, restarts the hand animation and freezes the camera.
    /// </summary>
    public void TurnOnTutorialDisplay(Vector2 aoi_center, Vector2 aoi_size, bool use_deco_guide = false)
    {
      myDisplayCtrl.gameObject.SetActive(true);
      myDisplayCtrl.TurnOnTutorialDisplay(aoi_center, aoi_size);
      // On the first call after a PropertyTriggered_SingleClick launches, the following
      // two operations will show a visual glitch, hand animation plays slightly below the
      // designed position. On the rest of call, this is gone. Thus, checking Time.frameCount
      // to fix the probelm does not work (Time.frameCount is always 0 when following this
      // coding path at the 1st call.)
      // To overcome this, dealys the delivery between the launching of PropertyTriggered_SingleClick
      // and this TurnOnTutorialDisplay(), by waiting a couple of frames in TutorialElem_SingleClick.
      // Delay count too high will cause System default font assets interference (correct
      // position, but much bigger font). Using 2+ frames dealy count makes this glitch more
      // noticable at runtime. Setting it to exactly 2 frames after launch is fine. Don't knwo
      // why. Just record it.
      myDisplayCtrl.StartHandGuideAnim(use_deco_guide);
      // The camera stays frozen after the tutorial ends unless OnTutorialHandClicked receives
      // true.
      MainManager.Instance.FreezeCamera();
    }

    public void OnTutorialHandClicked(bool use_resume_when_done)
    {
      // Both steps are needed: the display is disabled and its object deactivated.
      myDisplayCtrl.SetEnableTutorialDisplay(false);
      myDisplayCtrl.gameObject.SetActive(false);
      if (use_resume_when_done)
      {
        MainManager.Instance.ResumeEverything();
      }
    }
    ///////////////////////////////    End of Private / Protected     ///////////////////////////////
  }
}
