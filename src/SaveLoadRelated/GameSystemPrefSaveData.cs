/*
 * Serializable audio preferences; music and sound-effect volumes both start at 1 in a new
 * instance.
 */
using UnityEngine;

namespace SaveLoadRelated
{
    [System.Serializable]
    public class GameSystemPrefSaveData
    {
        public float bgmVolumePref;
        public float soundEfxVolumePref;

        public GameSystemPrefSaveData()
        {
            this.bgmVolumePref = 1;
            this.soundEfxVolumePref = 1;
        }
    }
}
