/*
 * Keeps a panel's visibility phase (Hidden, InTransition or Shown) alongside its Animator fade
 * triggers. StartFadeInOutAnim sets InTransition, and OnHiddenAnimDone and OnShownAnimDone set the
 * final phase and raise their events.
 */
using System;
using UnityEngine;

namespace UIRelated
{
	public class MainPanelAnimCtrl : MonoBehaviour
	{
		private enum WorkPhase
		{
			Hidden,
			InTransition,
			Shown
		}

		[SerializeField]
		private Animator myAnimCtrl;

		public System.EventHandler onHiddenAnimDoneHandler;

		public System.EventHandler onFadeInAnimDoneHandler;

		public System.EventHandler onFadeOutAnimStartHandler;

		private WorkPhase myWorkPhase;

		private void OnEnable()
		{
			// Each re-enable starts the panel as Hidden.
			myWorkPhase = WorkPhase.Hidden;
		}

		private void OnDestroy()
		{
			onFadeInAnimDoneHandler = null;
			onFadeOutAnimStartHandler = null;
		}

		public void StartFadeInOutAnim(bool to_be_visible)
		{
			string trigger_to_set = ((!to_be_visible) ? "FadeOut" : "FadeIn");
			string trigger_to_reset = ((!to_be_visible) ? "FadeIn" : "FadeOut");
			// The opposite trigger is reset first so a reversed fade does not also play the stale
			// one.
			myAnimCtrl.ResetTrigger(trigger_to_reset);
			myAnimCtrl.SetTrigger(trigger_to_set);
			myWorkPhase = WorkPhase.InTransition;
			if (!to_be_visible)
			{
				onFadeOutAnimStartHandler?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Stays false for the whole of a fade-in until OnShownAnimDone is called.
		/// </summary>
		public bool IsShown => myWorkPhase == WorkPhase.Shown;

		public void OnHiddenAnimDone()
		{
			myWorkPhase = WorkPhase.Hidden;
			onHiddenAnimDoneHandler?.Invoke(this, EventArgs.Empty);
		}

		public void OnShownAnimDone()
		{
			myWorkPhase = WorkPhase.Shown;
			onFadeInAnimDoneHandler?.Invoke(this, EventArgs.Empty);
		}
	}
}
