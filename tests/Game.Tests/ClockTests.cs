/*
 * Checks the game clock against the machine's real hour. SectionOf maps that hour to one of four
 * sections. Each test compares the screen, scene objects or save with what that section or hour
 * should give: a new game day from a save dated yesterday, the light colour and the section's
 * objects, the music piece and volumes kept across a restart. The last test follows event states
 * from GameSingleEventV3 objects to a sensor and the save, including a recovery block.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using GameEventRelated;
using Host.Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game clock and new days, day and night, music and volumes, the story-event store.</summary>
    public class ClockTests
    {
        /// <summary>
        /// Section 0 covers 20 to 5, section 1 covers 6 and 7, section 2 covers 8 to 17 and section
        /// 3 covers 18 and 19. For example, hour 7 gives 1 and hour 18 gives 3.
        /// </summary>
        static int SectionOf(int hour) => hour <= 5 || hour >= 20 ? 0 : hour <= 7 ? 1 : hour <= 17 ? 2 : 3;

        [Fact]
        public void ASaveFromYesterdayStartsANewGameDayInTheCurrentSection()
        {
            using var server = new TestServer();
            // Event 10 holds 3 and the last day update is a day back. The screen must then show
            // day 4, and the time-section event must hold the current section.
            var game = TestGame.InMainGame(edit: d => { d.eventStatusList[10] = 3; d.lastActionTimes[TimeActionIdx.LastXdayUpdateTime] = DateTime.Now.AddDays(-1); });
            string screen = game.Show();
            int section = SectionOf(DateTime.Now.Hour);
            Assert.Contains($"section {section} ", screen);
            Assert.Contains(", day 4", screen);
            Assert.Equal(section, SaveLoadRelated.GameSaveManager.Instance.InquireEventStatus(MainGameScene.EventTimeSection));
        }

        [Fact]
        public void LightColourAndTimeObjectsFollowTheSection()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame();
            int section = SectionOf(DateTime.Now.Hour);
            // Goes to the yard by the map and waits one second before the screen is read.
            game.Run("click BtnMap", "click MapNodeYard", "wait 1");
            string screen = game.Show();
            Assert.Contains($"light: section {section}, colour {MainGameScene.LightColors[section]}", screen);
            // Each object must be present exactly when its section matches: fireflies and the
            // street lamp's light in section 0, butterflies in sections 1 and 2.
            Assert.Equal(section == 0, screen.Contains("Fireflies"));
            Assert.Equal(section == 1 || section == 2, screen.Contains("Butterflies"));
            Assert.Equal(section == 0, screen.Contains("StreetLampLight"));
        }

        [Fact]
        public void MusicPlaysThePieceForTheCurrentTimeAndVolumesSetBySlidersAreBackAfterARestart()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame();
            int hour = DateTime.Now.Hour;
            // Picks the piece whose hour range h0..h1 includes the current hour, both ends
            // inclusive.
            var piece = Array.Find(MainGameScene.Music, m => hour >= m.h0 && hour <= m.h1);
            Assert.Contains("music: " + piece.clip, game.Show());

            game.Run("click BtnSettings", "slide SliderBgmVolume 0.3", "slide SliderSoundEfxVolume 0.6");
            Assert.Contains("volumes: music 0.30, sound effects 0.60", game.Show());

            game.Run("pause");
            // After a pause, a second game on the same data path must read both volumes back from
            // the save.
            var again = TestGame.InMainGame(dataPath: game.DataPath);
            Assert.Contains("volumes: music 0.30, sound effects 0.60", again.Show());
            // the settings panel's sliders stand at the kept volumes, and a slide back to full is heard
            again.Run("click BtnSettings");
            string screen = again.Show();
            Assert.Contains("slider SliderBgmVolume: 0.30", screen);
            Assert.Contains("slider SliderSoundEfxVolume: 0.60", screen);
            again.Run("slide SliderBgmVolume 1");
            Assert.Contains("volumes: music 1.00, sound effects 0.60", again.Show());
        }

        [Fact]
        public void AnEventStateReachesItsSensorAndTheSaveAndARecoveryBlockRepairsAnAbnormalState()
        {
            using var server = new TestServer();
            // Event 200 is saved in state 7, which the recovery block set below treats as
            // abnormal.
            var game = TestGame.InMainGame(edit: d => d.eventStatusList[200] = 7);

            var sensorGo = new GameObject("Sensor");
            var sensor = sensorGo.AddComponent<GameEventSensor>();
            // The sensor watches event 201 and counts only when that event reaches state 2.
            sensor.eventWatchList = new[] { new GameEventSensor.WatchEventCondition { eventID = 201, desiredConditions = new[] { 2 } } };
            sensor.RegisterMyself();
            int heard = 0;
            sensor.onEventConditionSatisfiedHandler += (_, _) => heard++;

            // The two objects are made inside a BeginDefer and EndDefer pair, the same bracket
            // LoadNow puts around building a scene. Their fields are set inside it, and two frames
            // then run.
            EngineLoop.BeginDefer();
            var watched = new GameObject("Watched").AddComponent<GameSingleEventV3>();
            watched.EventID = 201;
            var broken = new GameObject("Broken").AddComponent<GameSingleEventV3>();
            broken.EventID = 200;
            // myRecoveryBlocks is non-public, so reflection sets it: state 7 is to be repaired to
            // 1.
            typeof(GameSingleEventV3).GetField("myRecoveryBlocks", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(broken, new[] { new EventSelfAbnormalRecoveryBlock { AbnormalState = 7, RecoverState = 1 } });
            EngineLoop.EndDefer();
            game.Run("frames 2");

            // After two frames the repaired state 1 is on the object and in the save alike.
            Assert.Equal(1, broken.EventState);
            Assert.Equal(1, SaveLoadRelated.GameSaveManager.Instance.InquireEventStatus(200));

            watched.SetThisEventStatus(1);
            // State 1 is not among the desired conditions, so nothing is heard yet.
            Assert.Equal(0, heard);
            watched.SetThisEventStatus(2);
            Assert.Equal(1, heard);
            Assert.Equal(2, SaveLoadRelated.GameSaveManager.Instance.InquireEventStatus(201));
            // A negative state is expected to leave the event at 2.
            watched.SetThisEventStatus(-2);
            Assert.Equal(2, watched.EventState);
        }
    }
}
