/*
 * Builds the title scene from code, in one pass through Build. It creates the managers kept across
 * scenes, a network client aimed at ServerAddress, the sound effects, and a canvas holding the
 * version display, debug text, screen mask and title panels. A TitleManager is then handed its
 * click detector, scene-load controller and four panel controllers. FadeTextPanel and LoginPanel
 * each make a controller object plus a separate inactive panel object and return the controller
 * for that array. PanelAnimator and BuildSoundEfx are public and return what they build.
 */
using NetworkRelated;
using SaveLoadRelated;
using SoundRelated;
using TitleRelated;
using UIRelated;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host.Scenes
{
    /// <summary>Build index 0: the title screen, sign-in, the server connection and the managers kept across scenes.</summary>
    public static class TitleScene
    {
        /// <summary>
        /// Read only when Build hands it to the network client, so it must be changed before Build
        /// runs to reach that client; it defaults to the loopback address.
        /// </summary>
        public static string ServerAddress = "127.0.0.1";

        public static void Build()
        {
            // One object carries the game manager, the save manager and the pause manager
            // together.
            var managers = Obj("GameManagerBtwScenes");
            var gm = Add<GameManagerBtwScenes>(managers);
            Set(gm, "alwaysUseNewSavedGameInDebug", false);
            Set(gm, "saveGameAfterGameQuit", true);
            Set(gm, "overwriteInitModeAsBuild", true);
            Add<GameSaveManager>(managers);
            Add<GamePauseManager>(managers);

            // The address is copied into the client's SERVER_IP at build time, not read later from
            // this class.
            var net = Add<NetworkClient>(Obj("NetworkClient"));
            Set(net, "SERVER_IP", ServerAddress);
            Add<ServerDataManager>(Obj("ServerDataManager"));

            BuildSoundEfx();

            var canvas = UI("Canvas");
            // The version display gets both the local version label and the reminder object, with
            // its message, to work with.
            var version = Add<VersionDisplayCtrl>(Obj("VersionDisplay", canvas.transform));
            Set(version, "textLocalVersion", Label("TextVersion", canvas.transform, ""));
            var reminder = UI("ReminderNewVersion", canvas.transform);
            Label("Text", reminder.transform, "发现新版本，请更新游戏");
            Set(version, "ReminderNewVersion", reminder);

            var manager = Add<TitleManager>(Obj("TitleManager"));
            Set(manager, "textSysDebugMessage", Label("TextSysDebugMessage", canvas.transform, ""));
            // The detector lives on its own object and reaches the title manager only through this
            // reference.
            var detector = Add<TitleClickDetector>(Obj("TitleClickDetector"));
            Set(manager, "myClickDetector", detector);

            var sceneCtrl = Add<SceneCtrlAtTitle>(Obj("SceneCtrlAtTitle"));
            var mask = Add<Image>(UI("ScreenMask", canvas.transform));
            mask.color = Color.black;
            Set(sceneCtrl, "screenMask", mask);
            var bgm = Add<AudioSource>(Obj("BgmTitle"));
            bgm.clip = Clip("bgm_title", 120f);
            // Turned off so the title music starts only when something calls Play, not as soon as
            // the object wakes.
            bgm.playOnAwake = false;
            Set(sceneCtrl, "bgmTitle", bgm);
            Set(manager, "mySceneLoadCtrl", sceneCtrl);

            // Its click handler becomes the login button's action inside LoginPanel.
            var login = Add<TaptapLoginCtrl>(Obj("TaptapLoginCtrl"));
            var panels = UI("TitlePanels", canvas.transform);
            // The panel order is connecting, login button, click to start, connection failed; each
            // controller also carries its own TitlePanelType, set in the helper that made it.
            Set(manager, "myTitlePanelCtrls", new TitlePanelCtrl_Base[]
            {
                FadeTextPanel(panels.transform, TitlePanelType.Panel_Connecting, "正在连接服务器", "正在连接服务器.", "正在连接服务器..", "正在连接服务器..."),
                LoginPanel(panels.transform, login),
                FadeTextPanel(panels.transform, TitlePanelType.Panel_ClickToStart, "点击屏幕开始"),
                FadeTextPanel(panels.transform, TitlePanelType.Panel_ConnectionFailed, "连接失败，点击屏幕重试"),
            });
        }

        /// <summary>
        /// Both objects go under parent: a controller named after the type plus "Ctrl", and an
        /// inactive panel named after the type, whose one label gets a CanvasGroup and a fade
        /// controller. Any extra strings turn on text cycling: the connecting panel passes three,
        /// the base text followed by one, two and three dots.
        /// </summary>
        static TitlePanelCtrl_Base FadeTextPanel(Transform parent, TitlePanelType type, string text, params string[] updating)
        {
            var ctrl = Add<TitlePanelCtrl_FadeText>(Obj(type + "Ctrl", parent));
            ctrl.MyPanelType = type;
            var panel = UI(type.ToString(), parent, active: false);
            var label = Label("Text", panel.transform, text);
            Add<CanvasGroup>(label.gameObject);
            var fade = Add<TitleTextFadeInOutCtrl>(label.gameObject);
            // With no extra strings, the fade controller keeps its default text content and
            // updating flag.
            if (updating.Length > 0)
            {
                fade.loadTextContent_CN = updating;
                Set(fade, "IsUpdatingConnectingText", true);
            }
            Set(ctrl, "MyPanelParent", panel);
            Set(ctrl, "myTextFadeCtrl", fade);
            return ctrl;
        }

        /// <summary>
        /// The login panel is shown and hidden through MainPanelAnimCtrl and the animator from
        /// PanelAnimator rather than a text fade, and its button calls login.OnClickedLoginTaptap.
        /// </summary>
        static TitlePanelCtrl_Base LoginPanel(Transform parent, TaptapLoginCtrl login)
        {
            var ctrl = Add<TitlePanelCtrl_LoginBtn>(Obj("Panel_TapLoginButoonCtrl", parent));
            ctrl.MyPanelType = TitlePanelType.Panel_TapLoginButoon;
            var panel = UI("Panel_TapLoginButoon", parent, active: false);
            var anim = Add<MainPanelAnimCtrl>(panel);
            Set(anim, "myAnimCtrl", PanelAnimator(panel));
            Btn("BtnTapLogin", panel.transform, "TapTap 登录", login.OnClickedLoginTaptap);
            Set(ctrl, "MyPanelParent", panel);
            Set(ctrl, "myAnimCtrl", anim);
            return ctrl;
        }

        /// <summary>The fade-in/fade-out controller the game's panels use, with its animation events.</summary>
        public static Animator PanelAnimator(GameObject go)
        {
            var animator = Add<Animator>(go);
            // Each of the two states takes 0.3 and carries one event: OnShownAnimDone for FadeIn
            // and OnHiddenAnimDone for FadeOut.
            animator.controller = new AnimatorController()
                .On("FadeIn", 0.3f, ("OnShownAnimDone", null))
                .On("FadeOut", 0.3f, ("OnHiddenAnimDone", null));
            return animator;
        }

        /// <summary>The sound effects, indexed as SoundRelated.SoundEfxCode.</summary>
        public static SoundEfxManager BuildSoundEfx()
        {
            var sfx = Add<SoundEfxManager>(Obj("SoundEfxManager"));
            // Position in this array is the effect's index: 0 is OpenWindow and 15 is
            // CloseSecondaryWindow. Inserting a name shifts every later index out of step with
            // SoundEfxCode.
            string[] names = { "OpenWindow", "CloseWindow", "CollectCoin", "BuyItem", "CoinNumChanging", "DlgClick", "InsufficientFund", "OpenGate",
                               "DlgTyping", "StartGame", "OnUnpackDone", "Unpacking", "FogPoof", "FootStep", "OpenSecondaryWindow", "CloseSecondaryWindow" };
            Set(sfx, "SysSoundEfxList", System.Array.ConvertAll(names, n => Clip(n)));
            // A new mixer group and mixer are made here, named SoundEfx and MainMixer.
            Set(sfx, "mixOutput", new AudioMixerGroup { name = "SoundEfx", audioMixer = new AudioMixer { name = "MainMixer" } });
            return sfx;
        }
    }
}
