/*
 * Plays its key sound each time the Listener_BtnOnPress on the same GameObject reports a press.
 */
using InventoryRelated;
using UnityEngine;

namespace MusicInstrumentRelated
{
    public class MIKeyCtrl : MonoBehaviour
    {
        public AudioClip MyKeySoundClip;

        private void Start()
        {
            // Requires a Listener_BtnOnPress on the same GameObject. Without one, GetComponent
            // returns null and this line throws.
            GetComponent<Listener_BtnOnPress>().OnBtnPressedHandler += OnKeyPressed;
        }

        private void OnKeyPressed(object sender, System.EventArgs e)
        {
            PlayKeySounds();
        }
        private void OnKeyReleased(object sender, System.EventArgs e)
        {

        }



        public void PlayKeySounds()
        {
            // A new AudioSource for each press lets sounds overlap, and each one is removed after
            // the clip's length.
            AudioSource newAudioSource = gameObject.AddComponent<AudioSource>();

            newAudioSource.clip = MyKeySoundClip;
            newAudioSource.playOnAwake = false;
            newAudioSource.Play();


            Destroy(newAudioSource, MyKeySoundClip.length);
        }
    }
}
