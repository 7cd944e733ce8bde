using System;
using DlgRelated;
using GameEventRelated;
using InventoryRelated;
using UIRelated;
using UnityEngine;
using UnityEngine.UI;

namespace OpeningRelated
{
  /////////////////////////////////////////////////////////////////////////////////
  // This script should be attached onto a gamobject in the Beach scene for control
  // of the opening game event. In this event, the player will be guided to
  // pychically contact an NPC, buy an item from retailer, and wear on the item before
  // starting the chase.
  /////////////////////////////////////////////////////////////////////////////////
  public class GEventBeachTalk : GameEventRelated.GEventHasDirector
  {
    [SerializeField]
    private RetailerCtrl retailerCtrl = null;
    [SerializeField]
    private Item giftItem = null;
    [SerializeField]
    private PanelCtrl_ItemDetails itemDetailPanel = null;
    [SerializeField]
    private TutorialRelated.TutorialElem_SingleClick tutorialOpenItemDetail = null;
    [SerializeField]
    private TutorialRelated.TutorialElem_SingleClick tutorialBuyItem = null;
    [SerializeField]
    private Transform transTuanziPos = null;
    [SerializeField]
    private Transform transJumboPos = null;
    [SerializeField]
    private Transform transTinyPos = null;
    [SerializeField]
    private MainPanelCtrlBase panelWelcomePage = null;

    [SerializeField]
    private NpcAnimPiece animEatingGiftNoodle = null;



    ///////////////////////////////     Public     ///////////////////////////////
    ///////////////////////////////    End of Public     ///////////////////////////////



    //////////////////////////////     Private / Protected     //////////////////////////////
    protected override void Start()
    {
      // Handlers are added before base.Start() runs. Without the sensor, the state -1 NPC click
      // and the state 5 to 10 transition never happen.
      if (SceneSwitchSensor.Instance != null)
      {
        SceneSwitchSensor.Instance.onSceneSwitchDoneHandler += OnSwitchingToThisScene;
        SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler += OnSceneSwitchFullyMasked;
      }
      base.Start();
    }

    /// <summary>
    /// The sensor outlives this scene object, so both handlers must be removed here or it would
    /// keep calling into a destroyed event.
    /// </summary>
    protected override void OnDestroy()
    {
      if (SceneSwitchSensor.Instance != null)
      {
        SceneSwitchSensor.Instance.onSceneSwitchDoneHandler -= OnSwitchingToThisScene;
        SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler -= OnSceneSwitchFullyMasked;
      }
      base.OnDestroy();
    }

    /// <summary>
    /// Only a completed event (10) survives a reload. Any interrupted step resets to -1, so the
    /// whole opening replays from the start.
    /// </summary>
    protected override void HandleAbnormalSavedStateBeforeRecovery()
    {
      if (myAttachedEvent.EventState == 10)
      {
        // nothing to do. the event is completed event during the latest gameplay. Start the game as usual.
      }
      else
      {
        // In any non-10 cases, set event as uninitialized state. Next a to-do is to do event re-initialization.
        myAttachedEvent.SetThisEventStatusAtEventRecoveryPhase(-1);
      }
    }

    /// <summary>
    /// Retailer items load in every state. NPCs are placed only when the event restarts at -1.
    /// </summary>
    protected override void RecoveryFromGameSaveDataAtStart()
    {
      LoadRetailerItems();
      if (myAttachedEvent.EventState == -1)
      {
        InitNpcs();
      }
      else
      {
        // Every other state of this game event does not need recovery action.
      }
    }

    protected override void MyRelevantEventHandling()
    {
      // Do nothing
      return;
    }

    private void OnSwitchingToThisScene(object sender, EventArgs e)
    {
      // The sensor fires on every scene switch, so act only when this object is active and the
      // event has not begun.
      if (this.gameObject.activeInHierarchy && myAttachedEvent.EventState == -1)
      {
        // NPC direction can be controlled from 2 places. One is GEventBeachTalk, and the other is NpcSwitchSensor.
        // If both present, we will get complication, where one sets the direction to left and the
        // other one sets it to right. This event-based system enforce directional control over the NPC here.
        int npc_idx = 2;
        // Uses the same NPC index that OnTutorialBuyItemDone clicks later.
        myDirector.VirtuallyClickOneNPC(npc_idx);
      }
    }

    protected override void OnBubbleDlgDoneFromNPC()
    {
      // State 0 starts the shop tutorials. State 5 ends the opening through the welcome page.
      // Every other state ignores the dialog.
      switch (myAttachedEvent.EventState)
      {
        case 0: StartOpenItemDetailTutorial(); break;
        case 5: PresentWelcomePage(); break;
        default: break;
      }
    }

    private void PresentWelcomePage()
    {
      panelWelcomePage.OnMyUIButtonClicked();
      // Subscribed only for one fade-out; OnWelcomPageClosed removes it before switching scenes.
      panelWelcomePage.onPanelFadeOutAnimDoneHandler += OnWelcomPageClosed;
      MainManager.Instance.SetVisiableMainUI(false, false);
    }

    private void OnWelcomPageClosed(object sender, EventArgs e)
    {
      panelWelcomePage.onPanelFadeOutAnimDoneHandler -= OnWelcomPageClosed;
      // The state stays 5 until OnSceneSwitchFullyMasked sees it during this switch.
      MainManager.Instance.RequestSceneSwitch(SceneIDs.Opening);
    }

    private void StartOpenItemDetailTutorial()
    {
      // Subscribe before starting so the done event cannot be missed. Showing the item detail
      // panel counts as the tutorial click.
      tutorialOpenItemDetail.onTutorialDoneHandler += OnTutorialOpenItemDetialDone;
      itemDetailPanel.onItemBuyDetailShownHandler += tutorialOpenItemDetail.OnMyTutorialDone;
      tutorialOpenItemDetail.StartMyTutorial();
    }
    private void OnTutorialOpenItemDetialDone(object sender, EventArgs e)
    {
      // Unhook both so later openings of the detail panel do not finish this tutorial again or
      // restart the buy tutorial.
      tutorialOpenItemDetail.onTutorialDoneHandler -= OnTutorialOpenItemDetialDone;
      itemDetailPanel.onItemBuyDetailShownHandler -= tutorialOpenItemDetail.OnMyTutorialDone;
      StartBuyItemTutorial();
    }
    private void StartBuyItemTutorial()
    {
      tutorialBuyItem.onTutorialDoneHandler += OnTutorialBuyItemDone;
      // A buy click completes this step in the same way a detail-panel show completes the previous
      // one.
      itemDetailPanel.onBuyButtonClickedHandler += tutorialBuyItem.OnMyTutorialDone;
      tutorialBuyItem.StartMyTutorial();
    }
    private void OnTutorialBuyItemDone(object sender, EventArgs e)
    {
      tutorialBuyItem.onTutorialDoneHandler -= OnTutorialBuyItemDone;
      itemDetailPanel.onBuyButtonClickedHandler -= tutorialBuyItem.OnMyTutorialDone;

      // The state becomes 1 before the NPC is clicked again, so the follow-up click is handled in
      // the new state.
      myAttachedEvent.SetThisEventStatus(1);
      int npc_idx = 2;
      myDirector.VirtuallyClickOneNPC(npc_idx);
    }

    /// <summary>
    /// All NPCs are hidden first, so only these three appear during the opening.
    /// </summary>
    private void InitNpcs()
    {
      NPCListManager.Instance.DisableAllNPCsVisually();
      const bool is_facing_right1 = true;
      const bool is_facing_right2 = false;
      const float delay_to_action_sec = 0;
      const int value_invalid = 600;
      NPCListManager.Instance.AssignAnimationAndPosToSpecifiedNPC(NpcAgentV2.AgentNamesAndIds.Lafuqiu, 2, transTuanziPos.position, is_facing_right1, delay_to_action_sec, value_invalid);
      NPCListManager.Instance.AssignAnimationAndPosToSpecifiedNPC(NpcAgentV2.AgentNamesAndIds.Jumbo, 1, transJumboPos.position, is_facing_right2, delay_to_action_sec, value_invalid);
      NPCListManager.Instance.AssignAnimationAndPosToSpecifiedNPC(NpcAgentV2.AgentNamesAndIds.Tiny, 1, transTinyPos.position, is_facing_right2, delay_to_action_sec, value_invalid);
    }

    private void OnSceneSwitchFullyMasked(object sender, EventArgs e)
    {
      switch (myAttachedEvent.EventState)
      {
        case 5:
          // These world changes run while the switch mask fully covers the screen, so the player
          // never sees them.
          LightRelated.SunLightSystem.Instance.SetSunLightMode(LightRelated.SunLightMode.UseRealTime);
          // Moving to 10 makes this branch run only once, and
          // HandleAbnormalSavedStateBeforeRecovery keeps state 10 on reload.
          myAttachedEvent.SetThisEventStatus(10);
          MainManager.Instance.LaunchNormalBgm();
          // Restore state of NpcCardIfIndoor in forest-beach
          NpcGlobalManagerV2.Instance.ForceToRefreshNpcAnimState();
          NpcAnimAssigner.Instance.OverrideNpcAnimStateCard(0, 1, animEatingGiftNoodle, false);
          NpcGlobalManagerV2.Instance.ActivateNpcOnlyAtCurrentSubscene();
          // Things related to InventoryRelated
          retailerCtrl.SetToNormallyRefreshItemsBasedOnSchedule();        // next refresh action will be triggered only if it needs to
          retailerCtrl.SpawnItemsInScene();
          break;
        default:
          // do nothing.
          break;
      }
    }

    private void LoadRetailerItems()
    {
      // Must run after the saved state is recovered, because -1 decides between the single gift
      // item and the normal schedule.
      if (myAttachedEvent.EventState == -1)
      {
        // Spawn exactly one item first, before showing the UI to tell new users about the buying system.
        Item[] specified_items = new Item[] { giftItem };
        retailerCtrl.SpawnItemsInScene(specified_items);
      }
      else
      {
        retailerCtrl.SetToNormallyRefreshItemsBasedOnSchedule();
      }
    }
    ///////////////////////////////    End of Private / Protected     ///////////////////////////////
  }
}
