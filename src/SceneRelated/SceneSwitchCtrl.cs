/*
 * Switches between subscenes behind a screen mask. RequestSceneSwitch stores the target and starts
 * masking. Once the mask reports the screen fully covered, the camera is reset and the old and new
 * subscenes swap active state. When masking finishes, NextSubscene becomes CurSubscene and new
 * requests are accepted again. Awake gathers the subscene list that Start and every lookup depend
 * on.
 */
using UnityEngine;

namespace SceneRelated
{
    public class SceneSwitchCtrl : MonoBehaviour
    {

        [SerializeField] private UIRelated.ScreenMaskCtrl myMaskCtrl;
        private CameraRelated.CameraCtrl myCamCtrl;

        /// <summary>
        /// Every SubSceneObj under this object, inactive ones included.
        /// </summary>
        public SubSceneObj[] SubSceneList { get; private set; }

        public SubSceneObj CurSubscene { get; private set; }
        public SubSceneObj NextSubscene { get; private set; }


        public enum SceneSwitchPhase
        {
            Inactive,
            Switching
        }

        /// <summary>
        /// Inactive accepts requests; Switching lasts from a request until the mask reports done.
        /// </summary>
        public SceneSwitchPhase MySceneSwitchPhase { get; private set; }


        #region mono-life-cycle    
        public System.EventHandler onSceneSwitchStartHandler;
        public System.EventHandler onSceneSwitchFullyMaskedHandler;
        public System.EventHandler onSceneSwitchDoneHandler;

        private void Awake()
        {
            InitAtAwake();
        }

        private void Start()
        {

            InitAtStart();
        }
        #endregion


        #region initializer
        private void InitAtStart()
        {
            // Only the start subscene is left active, and the camera bounds come from it.
            int temp_start_subscene_id = MainManager.Instance.SceneStartSubsceneID;

            CurSubscene = FindOneSubscene(temp_start_subscene_id);

            if(CurSubscene == null)
            {
                Debug.LogError("init-sub-scene-id: " + temp_start_subscene_id.ToString() + " does not exist in list");
            }
            foreach (SubSceneObj subScene in SubSceneList)
            {
                subScene.gameObject.SetActive((subScene.MySubsceneID == temp_start_subscene_id));
            }

            // These mask callbacks drive the rest of every switch.
            myMaskCtrl.onFullyMaskedHandler += OnSceneSwitchFullyMasked;
            myMaskCtrl.onMaskingDoneHandler += OnSceneSwitchDone;

            myCamCtrl.SetCameraBound(CurSubscene.XBoundLeft, CurSubscene.XBoundRight);
        }

        /// <summary>
        /// Before Start this falls back to the start id; mid-switch, after the swap, CurSubscene is
        /// inactive, so the incoming subscene's id is returned.
        /// </summary>
        public int CurActiveSubsceneId
        {
            get
            {
                if(CurSubscene == null)
                {
                    return MainManager.Instance.SceneStartSubsceneID;
                }
                else if (CurSubscene.gameObject.activeSelf)
                {
                    return CurSubscene.MySubsceneID;
                }
                else if (NextSubscene.gameObject.activeSelf)
                {
                    return NextSubscene.MySubsceneID;
                }
                Debug.LogError("neither cur-subscene nor nex-subscene is active.. no active subscene");
                return -1;
            }
        }

        private void InitAtAwake()
        {
            //根据场景子对象获取子场景列表
            SubSceneList = transform.GetComponentsInChildren<SubSceneObj>(true);

            myCamCtrl = MainManager.Instance.MyCamera;
        }
        #endregion


        public bool RequestSceneSwitch(int target_subscene_id)
        {
            // Refused while a switch runs, for the subscene already active, or for an id not in
            // the list; true means masking has started.
            if (MySceneSwitchPhase != SceneSwitchPhase.Inactive ) { return false; }
            if (CurActiveSubsceneId == target_subscene_id) { return false; }

            SubSceneObj temp_subscene = FindOneSubscene(target_subscene_id);
            if(temp_subscene == null) { return false; }

            NextSubscene = temp_subscene;

            MySceneSwitchPhase = SceneSwitchPhase.Switching;
            myMaskCtrl.StartMasking_ClearMaskedClear(5f);

            onSceneSwitchStartHandler?.Invoke(this, System.EventArgs.Empty);

            return true;
        }

        private SubSceneObj FindOneSubscene(int subscene_id)
        {
            foreach (SubSceneObj one_subscene in SubSceneList)
            {
                if (one_subscene.MySubsceneID == subscene_id)
                {
                    return one_subscene;
                }
            }

            return null;
        }

        public float SceneSwitchProgress { get { return myMaskCtrl.MaskingProgress; } }

        private void OnSceneSwitchFullyMasked(object sender, System.EventArgs e)
        {
            // Mask events outside a switch are ignored.
            if(MySceneSwitchPhase == SceneSwitchPhase.Inactive) { return; }

            // While the screen is covered: camera to x 0, drag re-anchored, bounds taken from the
            // incoming subscene, then the swap.
            myCamCtrl.MoveToPosition(0f);
            myCamCtrl.ResetFirstHitPosition();
            myCamCtrl.SetCameraBound(NextSubscene.XBoundLeft, NextSubscene.XBoundRight);

            CurSubscene.gameObject.SetActive(false);
            NextSubscene.gameObject.SetActive(true);

            onSceneSwitchFullyMaskedHandler?.Invoke(this, System.EventArgs.Empty);
        }

        private void OnSceneSwitchDone(object sender, System.EventArgs e)
        {
            if(MySceneSwitchPhase == SceneSwitchPhase.Inactive) { return; }

            // The switch is committed and requests reopened before listeners hear it is done.
            CurSubscene = NextSubscene;
            NextSubscene = null;

            MySceneSwitchPhase = SceneSwitchPhase.Inactive;

            onSceneSwitchDoneHandler?.Invoke(this, System.EventArgs.Empty);
        }

    }
}
