/*
 * Links a recoverable game event to a conversation director so that subclasses can react when an
 * NPC's bubble dialogue finishes. Awake subscribes to the director's dialogue-done event and
 * OnDestroy unsubscribes. Each notification is forwarded to the empty virtual
 * OnBubbleDlgDoneFromNPC, which subclasses override.
 */
using System;
using DlgRelated;
using UIRelated;
using UnityEngine;
using UnityEngine.UI;

namespace GameEventRelated
{
  public class GEventHasDirector : GEventHasRecovery
  {
    public ConversationDirectorV2 myDirector = null;

    public int TEST_PresetStatus = -1;    // for test only


    protected override void Awake()
    {
      base.Awake();
      if (myDirector == null)
      {
        Debug.LogError("cannot find director in " + this.name);
      }
      if (myAttachedEvent == null)
      {
        Debug.LogError("cannot find attached event in " + this.name);
      }
      myDirector.onBubbleDlgDoneHandler += OnBubbleDlgDoneHandling;
    }

    protected override void Start()
    {
      // A value of -1 means no preset. Any other value is written through the recovery-phase
      // setter before base.Start runs, so it overrides the saved status.
      if (TEST_PresetStatus != -1)
      {
        myAttachedEvent.SetThisEventStatusAtEventRecoveryPhase(TEST_PresetStatus);
      }
      base.Start();
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      if (myDirector != null)
      {
        myDirector.onBubbleDlgDoneHandler -= OnBubbleDlgDoneHandling;
      }
    }



    ///////////////////////////////     Public     ///////////////////////////////
    ///////////////////////////////    End of Public     ///////////////////////////////



    //////////////////////////////     Private / Protected     //////////////////////////////
    protected void OnBubbleDlgDoneHandling(object sender, EventArgs e)
    {
      OnBubbleDlgDoneFromNPC();
    }

    /// <summary>
    /// Empty hook that subclasses override to act on dialogue completion, usually by branching on
    /// the attached event's state.
    /// </summary>
    protected virtual void OnBubbleDlgDoneFromNPC()
    {
    }

    ///////////////////////////////    End of Private / Protected     ///////////////////////////////
  }
}
