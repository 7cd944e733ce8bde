/*
 * Scene-wide singleton that wires together the camera, touch system, scene switching, UI, music
 * and resume page, and exposes them as single calls through MainManager.Instance. The freeze and
 * resume methods switch camera control and touch detection together. Scene-start values are passed
 * through from SceneInitManager.
 */
using UnityEngine;

using UIRelated;
using SceneRelated;
using TouchRelated;
using SoundRelated;
using CameraRelated;
using TitleRelated;

public class MainManager : MonoBehaviour
{
    public static MainManager Instance { get; private set; }

    [SerializeField] private GameObject ScreenSpaceCanvas;
    [SerializeField] private GameObject WorldSpaceCanvas;

    public CameraCtrl MyCamera;
    [SerializeField] private SceneSwitchCtrl MySceneSwitchCtrl;
    [SerializeField] private TouchManager MyTouchManager;
    [SerializeField] private SceneInitManager MySceneInitManager;
    [SerializeField] private MainUIManager MyUIManager;
    [SerializeField] private BgmManager MyBgmManager;
    [SerializeField] private TitlePanelCtrl_FadeText MyResumePageCtrl;

    /// <summary>
    /// The first instance becomes Instance; the GameObject of any later one is destroyed.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        // Both canvases and the main UI are switched on, and the resume page off, whatever their
        // state in the scene.
        ScreenSpaceCanvas.SetActive(true);
        WorldSpaceCanvas.SetActive(true);

        if (!MyUIManager.gameObject.activeSelf)
        {
            MyUIManager.gameObject.SetActive(true);
        }

        MyResumePageCtrl.SetEnableMyPanel(false);
    }

    public float CameraStartPosX { get { return MySceneInitManager.CameraStartPosX; } }
    public int SceneStartSubsceneID { get { return MySceneInitManager.SceneStartSubsceneID; } }

    /// <summary>
    /// Stops only camera scrolling; taps on objects still work.
    /// </summary>
    public void FreezeCamera()
    {
        MyCamera.SetControllable(false);
    }

    /// <summary>
    /// Stops camera and object touches and hides the main UI without the instant option.
    /// </summary>
    public void FreezeEverything()
    {
        MyCamera.SetControllable(false);
        MyTouchManager.SetEnableTouchDetection(false);

        MainUIManager.Instance.SetVisiableMainUI(false, false);
    }

    public void FreezeForMainUIAction()
    {
        MyCamera.SetControllable(false);
        MyTouchManager.SetEnableTouchDetection(false);
    }

    public void FreezeForBubbleDialogue()
    {
        MyCamera.SetControllable(false);
        MyTouchManager.SetEnableTouchDetection(false);
        MainUIManager.Instance.SetVisiableMainUI(false, false);
    }

    /// <summary>
    /// Touch detection is turned on in both directions, so leaving decoration mode also re-enables
    /// object taps.
    /// </summary>
    public void SetEnableDecorationMode(bool is_enable)
    {
        MyTouchManager.SetEnableTouchDetection(true);
        MyTouchManager.SetEnableDecorationMode(is_enable);
    }

    public void SetVisiableMainUI(bool is_visible, bool is_instant = false)
    {
        MainUIManager.Instance.SetVisiableMainUI(is_visible, is_instant);
    }

    /// <summary>
    /// Reverses FreezeEverything: camera control back on with its drag re-anchored, touches on,
    /// main UI shown.
    /// </summary>
    public void ResumeEverything()
    {
        MyCamera.SetControllable(true);
        MyCamera.ResetFirstHitPosition();
        MyTouchManager.SetEnableTouchDetection(true);

        MainUIManager.Instance.SetVisiableMainUI(true, false);
    }

    public bool RequestSceneSwitch(int target_sub_id)
    {
        return MySceneSwitchCtrl.RequestSceneSwitch(target_sub_id);
    }

    /// <summary>
    /// Walks up from the transform's parent, not the transform itself, for at most 100 levels and
    /// returns the first SubSceneObj's id; if the root comes first it logs an error and returns -1.
    /// </summary>
    public int FindSubsceneIdOfTheSpecifiedTrans(Transform trans)
    {
        int counter = 0;
        Transform tempTrans = trans;
        while (counter < 100)
        {
            counter++;
            tempTrans = tempTrans.parent;
            if (tempTrans == null) { break; }
            SubSceneObj subsceneObj = tempTrans.GetComponent<SubSceneObj>();
            if (subsceneObj != null)
            {
                return subsceneObj.MySubsceneID;
            }
        }

        Debug.LogError("cannot find subscene of " + trans.name);
        return -1;
    }

    /// <summary>
    /// Set together with the resume panel, so the flag matches what is shown.
    /// </summary>
    public bool IsResumeWaitingPageOn { get; private set; }

    public void SetEnableResumeWaitingPage(bool is_enable)
    {
        IsResumeWaitingPageOn = is_enable;
        MyResumePageCtrl.SetEnableMyPanel(is_enable);
    }

    public void LaunchOpeningBgm()
    {
        MyBgmManager.LaunchOpeningBgm();
    }

    public void LaunchNormalBgm()
    {
        MyBgmManager.LaunchNormalBgm();
    }

    public float BgmSliderVolume { get { return MyBgmManager.BgmSliderVolume; } }

    public int CurActiveSubsceneId { get { return MySceneSwitchCtrl.CurActiveSubsceneId; } }
    /// <summary>
    /// Counts every direct child of the switch controller, not only SubSceneObj components.
    /// </summary>
    public int TotalSubsceneCount { get { return MySceneSwitchCtrl.transform.childCount; } }
}
