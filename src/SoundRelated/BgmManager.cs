/*
 * Plays background music chosen from a schedule of time windows, cross-fading between
 * AudioSources. Each minute change looks up the window that contains the current GameTimer time.
 * If that window differs from the active one, the current source fades out and the new one fades
 * in, stepped in Update. The opening tutorial plays a separate opening piece and blocks schedule
 * changes until LaunchNormalBgm runs, and a test mode instead rotates through the pieces every 30
 * seconds.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace SoundRelated
{
    public class BgmManager : MonoBehaviour
    {
        /// <summary>
        /// A transition normally runs FadingOut, then FadingIn, then returns to Inactive; the very
        /// first piece goes straight to FadingIn.
        /// </summary>
        enum WorkPhase
        {
            Inactive = 0,
            TimeFrame_FadingOut,
            TimeFrame_FadingIn,
        }
        enum BgmMode
        {
            BasedOnSchedule = 0,
            Test_RotateEveryHalfMinute,
        }

        [Serializable]
        public class BgmSchedulePiece
        {
            [Tooltip("value is inclusive")]public int StartHour;
            [Tooltip("value is inclusive")]public int StartMin;
            [Tooltip("value is inclusive")]public int EndHour;
            [Tooltip("value is inclusive")]public int EndMin;
            public AudioSource bgmAtThisTime;

            /// <summary>
            /// the end-min is inclusive
            /// </summary>
            /// <param name="cur_hour"></param>
            /// <param name="cur_min"></param>
            /// <returns></returns>
            public bool CheckIfIsInMyTimeFrame(int cur_hour, int cur_min)
            {
                if(cur_hour < StartHour || cur_hour > EndHour) { return false; }

                // Minutes become fractions of an hour. 9:30 gives 9 + 0.01667 times 30, about
                // 9.5001, so a 9:00 to 9:30 window includes 9:30 and excludes 9:31, about 9.517.
                float conversion_ratio_for_mins_to_hour = 0.01667f;
                float my_start_time = StartHour + conversion_ratio_for_mins_to_hour * StartMin;
                float my_end_time = EndHour + conversion_ratio_for_mins_to_hour * EndMin;
                float other_cur_time = cur_hour + conversion_ratio_for_mins_to_hour * cur_min;

                if (other_cur_time < my_start_time || other_cur_time > my_end_time) { return false; }

                return true;
            }

        }

        /// <summary>
        /// -1 means no piece has been selected yet. CurBgmPiece returns null in that case, and
        /// StartTransitionToNewBgm uses that to detect the first launch.
        /// </summary>
        private int curActivePieceIdx = -1;
        private int nexActivePieceIdx = -1;
        /// <summary>
        /// Fade speed in progress units per second; at 1, each half of a transition lasts one
        /// second.
        /// </summary>
        [SerializeField] private float bgmVolumeSpeedFator = 1f;
        public float BgmSliderVolume { get; private set; } = 1f;

        [SerializeField] private BgmSchedulePiece[] MyBgmSchedule;
        [SerializeField] private int openingBgmIdx = 0;
        
        private bool isDuringOpeningTutorial = false;
        private float bgmTransitionProgress = 0;
        private WorkPhase myWorkPhase = WorkPhase.Inactive;

        [SerializeField] private BgmMode myBgmMode = BgmMode.BasedOnSchedule;
        public AudioMixerGroup myBGMOutput;


        #region Unity Messages

        private void Awake()
        {
            InitAtAwake();
        }

        private void Start()
        {
            // Saved volume preferences for both music and sound effects are applied before any
            // music starts.
            UpdateBGMVolume(SaveLoadRelated.GameSaveManager.Instance.SysPrefData.bgmVolumePref);
            SoundEfxManager.Instance.UpdateSoundEfxVolume(SaveLoadRelated.GameSaveManager.Instance.SysPrefData.soundEfxVolumePref);
            if(GameTimer.Instance != null)
            {
                GameTimer.Instance.onCurMinuteChangedHandler += OnSystemMinuteChanged;
            }

            // If the opening tutorial is not done, nothing plays here until LaunchOpeningBgm or
            // LaunchNormalBgm is called.
            if(GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone())
            {
                LaunchNormalBgm();
            }
        }

        private void OnDestroy()
        {
            if(GameTimer.Instance != null)
            {
                GameTimer.Instance.onCurMinuteChangedHandler -= OnSystemMinuteChanged;
            }
            
        }

        private void Update()
        {
            ProcessBgmTransition();

            if (myBgmMode == BgmMode.Test_RotateEveryHalfMinute)
            {
                ProcessTestModeUpdate();
            }
        }

        #endregion


        private void ProcessBgmTransition()
        {
            if(myWorkPhase == WorkPhase.TimeFrame_FadingOut)
            {
                // MoveTowards steps progress toward 1 without overshooting, so the exact equality
                // check below is reached. At speed 1 and 60 frames per second, each frame adds
                // about 0.0167.
                bgmTransitionProgress = Mathf.MoveTowards(bgmTransitionProgress, 1, Time.deltaTime * bgmVolumeSpeedFator);

                //update cur-bgm volume
                float new_cur_vol = 1 - bgmTransitionProgress;
                CurBgmPiece.bgmAtThisTime.volume = new_cur_vol;

                //if done so
                if(bgmTransitionProgress == 1)
                {
                    //switching over to next bgm
                    myWorkPhase = WorkPhase.TimeFrame_FadingIn;
                    bgmTransitionProgress = 0;

                    // At full fade-out the old source stops and the index moves to the queued
                    // piece. The new source then starts at volume 0, so the fade-in begins silent.
                    CurBgmPiece.bgmAtThisTime.Stop();

                    curActivePieceIdx = nexActivePieceIdx;

                    CurBgmPiece.bgmAtThisTime.Play();
                    CurBgmPiece.bgmAtThisTime.volume = 0;

                    return;
                }
            }
            else if (myWorkPhase == WorkPhase.TimeFrame_FadingIn)
            {
                bgmTransitionProgress = Mathf.MoveTowards(bgmTransitionProgress, 1, Time.deltaTime * bgmVolumeSpeedFator);

                float new_cur_vol = bgmTransitionProgress;
                CurBgmPiece.bgmAtThisTime.volume = new_cur_vol;

                if(bgmTransitionProgress == 1)
                {
                    myWorkPhase = WorkPhase.Inactive;
                    bgmTransitionProgress = 0;
                }
            }
        }

        private void InitAtAwake()
        {
            // Every scheduled source starts stopped and muted, so only the transition code starts
            // playback.
            foreach (var _schedule in MyBgmSchedule) 
            {
                _schedule.bgmAtThisTime.Stop();
                _schedule.bgmAtThisTime.volume = 0;
            }
        }

        public void LaunchOpeningBgm()
        {
            isDuringOpeningTutorial = true;
            // The tutorial flag is set first so that minute changes and test rotation leave the
            // opening piece alone.
            StartTransitionToNewBgm(openingBgmIdx);
        }

        public void LaunchNormalBgm()
        {
            isDuringOpeningTutorial = false;

            if (myBgmMode == BgmMode.Test_RotateEveryHalfMinute)
            {
                int target_idx = GetNextRotateIdx();
                StartTransitionToNewBgm(target_idx);
                return;
            }

            // In schedule mode this reuses the minute handler to pick the piece for the current
            // time at once, instead of waiting for the next minute.
            OnSystemMinuteChanged(null, EventArgs.Empty);
        }

        private void OnSystemMinuteChanged(object sender, EventArgs e)
        {
            if(myBgmMode == BgmMode.Test_RotateEveryHalfMinute) { return; }

            if (isDuringOpeningTutorial) { return; }

            int target_idx = GetPieceIdxOfCurrentTime();
            if(target_idx == -1) { return; }

            // No transition starts while the current time still falls in the active piece's
            // window.
            if (curActivePieceIdx == target_idx) { return; }

            StartTransitionToNewBgm(target_idx);
        }

        private void StartTransitionToNewBgm(int target_idx)
        {
            // On the first launch there is nothing to fade out, so the target starts at volume 0
            // and goes straight to fade-in.
            if (CurBgmPiece == null) //when this is the first time to transition bgm from nothing to something
            {
                myWorkPhase = WorkPhase.TimeFrame_FadingIn;
                curActivePieceIdx = target_idx;

                CurBgmPiece.bgmAtThisTime.Play();
                CurBgmPiece.bgmAtThisTime.volume = 0;
                return;
            }

            // Otherwise the target is queued and the current piece fades out first. A call made
            // while a fade is running restarts the fade-out from progress 0.
            myWorkPhase = WorkPhase.TimeFrame_FadingOut;
            nexActivePieceIdx = target_idx;

            bgmTransitionProgress = 0;
        }

        private int GetPieceIdxOfCurrentTime()
        {
            int cur_hour = GameTimer.Instance.SystemTimeNow.Hour;
            int cur_min = GameTimer.Instance.SystemTimeNow.Minute;

            // When windows overlap, the first match in array order wins.
            for (int i = 0; i < MyBgmSchedule.Length; i++)
            {
                if (MyBgmSchedule[i].CheckIfIsInMyTimeFrame(cur_hour, cur_min))
                {
                    return i;
                }
            }
            Debug.LogError("cannot find valid bgm schedule for cur-hour: " + cur_hour + ", min:" + cur_min);
            return -1;
        }

        #region Test Mode Related

        private float accTimeForTest = 0;

        private void ProcessTestModeUpdate()
        {
            if (isDuringOpeningTutorial) { return; }

            accTimeForTest += Time.deltaTime;

            // Frame time accumulates, and the music rotates once it exceeds 30 seconds; counting
            // then starts again from 0.
            if (accTimeForTest > 30)
            {
                accTimeForTest = 0;
                
                int target_idx = GetNextRotateIdx();
                StartTransitionToNewBgm(target_idx);
            }
        }

        private int GetNextRotateIdx()
        {
            // The index wraps past the last piece: with 3 pieces, index 2 goes to 0, and -1 before
            // the first launch also goes to 0.
            int res = curActivePieceIdx + 1;
            if (res == MyBgmSchedule.Length)
            {
                res = 0;
            }

            return res;
        }

        #endregion

        private BgmSchedulePiece CurBgmPiece { 
            get 
            {
                if (curActivePieceIdx == -1) { return null; }

                return MyBgmSchedule[curActivePieceIdx];
            } 
        }

        private BgmSchedulePiece NexBgmPiece
        {
            get
            {
                if (nexActivePieceIdx == -1) { return null; }

                return MyBgmSchedule[nexActivePieceIdx];
            }
        }


        public void UpdateBGMVolume(float slider_volume)
        {
            BgmSliderVolume = slider_volume;
            // Slider 1 maps to 0 dB and 0.5 to about -6 dB. A slider of 0 gives negative infinity
            // from Log10 and is clamped to -80 dB.
            float new_volume = 20 * Mathf.Log10(slider_volume);
            if(new_volume < -80)
            {
                new_volume = -80;
            }
            myBGMOutput.audioMixer.SetFloat("BGMVolume", new_volume);
        }

    }
}
