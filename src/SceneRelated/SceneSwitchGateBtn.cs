/*
 * Clickable gate that, when IsInteractable is true, raises onIamClickedHandler, plays the
 * open-gate sound and asks MainManager to switch to myTargetSubscene's subscene. A click while not
 * interactable is only logged.
 */
using System;
using UnityEngine;

namespace SceneRelated
{
    public class SceneSwitchGateBtn : MonoBehaviour, TouchRelated.ClickableInterface, TouchRelated.InteractableObjBase
    {
        public bool IsInteractable;

        [SerializeField]
        private SubSceneObj myTargetSubscene;

        public EventHandler onIamClickedHandler;

        public void OnClick()
        {
            Debug.Log(this.name + ": I am clicked.");
            if (!IsInteractable)
            {
                return;
            }

            // Listeners run before the sound and the scene switch request.
            this.onIamClickedHandler?.Invoke(this, EventArgs.Empty);

            SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.OpenGate, 1f);
            MainManager.Instance.RequestSceneSwitch(this.myTargetSubscene.MySubsceneID);
        }
    }
}
