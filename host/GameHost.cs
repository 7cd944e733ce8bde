/*
 * Stands in for the Unity player so the game can be driven from typed commands. Start resets the
 * engine, fixes the script execution order, registers the scenes and loads one. Run parses a
 * command and, for a gesture, queues synthetic touches with Input.AddTouch, calling
 * EngineLoop.RunFrame once per touch so each frame sees one touch. Most gestures then pace
 * SettleSeconds of frames to the wall clock. Commands name things as "NAME" or "NAME#n", the n-th
 * of that name. Show prints the scene as text, numbering buttons in the order ButtonOf counts
 * them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Host.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Does what the Unity player does for this game: registers the scenes by build index, loads scene 0 and runs
    /// frames; and takes the player's typed commands (a touch, a click, waiting) and prints what the screen shows.
    /// </summary>
    public class GameHost
    {
        /// <summary>Seconds of frames, paced to the wall clock, that run after each touch or click, as a player looks up.</summary>
        public float SettleSeconds = 1f;

        /// <param name="tool">a developers' tool scene to load instead of the title ("npc-recorder", "blog-editor"), or null</param>
        public void Start(string tool = null)
        {
            // a fresh start of the app: no objects, no open sockets, not signed in
            EngineLoop.Reset();
            // Registered resources are emptied so that GameAssets.Register and the scene builders
            // below start from nothing, and a second Start on the same host reloads everything.
            Resources.Clear();
            UnityEngine.Networking.NetworkTransport.Shutdown();
            TapTap.Login.TapLogin.Logout();
            // the project's script execution order: world touches are dispatched after the touched pieces have read the touch
            EngineLoop.SetExecutionOrder(typeof(TouchRelated.TouchManager), 100);
            // the story events load their saved states before any script reads them
            EngineLoop.SetExecutionOrder(typeof(GameEventRelated.GameSingleEventV3), -100);
            // Assets are registered before any scene is registered or loaded, so a scene being
            // built on LoadNow can find them.
            GameAssets.Register();
            // Build indices 0 to 3 are the game's own; Show prints the active index cast to
            // SceneLevel.
            SceneManager.Register(0, TitleScene.Build);
            SceneManager.Register(1, MainGameScene.Build);
            SceneManager.Register(2, OpeningCGScene.Build);
            SceneManager.Register(3, LoadingPageScene.Build);
            SceneManager.Register(ToolScenes.NpcRecorderIndex, ToolScenes.NpcRecorder);
            SceneManager.Register(ToolScenes.BlogEditorIndex, ToolScenes.BlogEditor);
            // Any tool value other than the two known names, null included, loads scene 0.
            SceneManager.LoadNow(tool == "npc-recorder" ? ToolScenes.NpcRecorderIndex : tool == "blog-editor" ? ToolScenes.BlogEditorIndex : 0);
            // The settle wait lets the freshly loaded scene run its first frames before the first
            // command is read.
            Wait(SettleSeconds);
        }

        /// <summary>
        /// Frames run back to back with no sleeping, so Time.deltaTime timers advance by n frames
        /// while DateTime.Now barely moves; n of zero or less runs none.
        /// </summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n; i++) EngineLoop.RunFrame();
        }

        /// <summary>Runs frames paced to the wall clock, so timers on Time.deltaTime and on DateTime.Now both move.</summary>
        public void Wait(float seconds)
        {
            // Seconds become a whole frame count of at least one. If Time.deltaTime were 1/60, 1
            // second gives 60 frames and 0.01 second rounds 0.6 to 1.
            int n = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
            var clock = Stopwatch.StartNew();
            for (int i = 1; i <= n; i++)
            {
                EngineLoop.RunFrame();
                // Frame i should end i*deltaTime after the start. With deltaTime 1/60, frame 3 is
                // due at 50 ms; if 30 ms have passed, it sleeps 20. A frame that runs late is not
                // made up, so a slow game makes the wait longer than asked.
                int ahead = (int)(i * Time.deltaTime * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0) Thread.Sleep(ahead);
            }
        }

        /// <summary>Runs one typed command and returns what it prints.</summary>
        public string Run(string line)
        {
            // Splitting drops empty entries, so extra spaces are harmless and a blank line returns
            // "". Commands that need a number parse it directly, so a missing or malformed one
            // throws out of Run.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return "";
            switch (w[0])
            {
                // Commands that print nothing return "", which Program does not echo.
                case "frames": Frames(int.Parse(w[1])); return "";
                // The invariant culture makes "0.5" parse the same in every locale.
                case "wait": Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); return "";
                case "show": return Show();
                // All words after the command are joined again, so a button name may contain
                // spaces.
                case "click": return Click(string.Join(" ", w.Skip(1)));
                case "tap":
                    // A bare tap lands in the middle of the screen.
                    if (w.Length == 1) return TapAt(new Vector2(Screen.width / 2f, Screen.height / 2f));
                    // A tap is read as pixel coordinates only when there are exactly two words
                    // after it and both parse as numbers. Otherwise the words are joined into an
                    // object name.
                    if (w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) return TapAt(new Vector2(x, y));
                    return TapObject(string.Join(" ", w.Skip(1)));
                case "slide": return Slide(w[1], float.Parse(w[2], CultureInfo.InvariantCulture));
                // A hold goes to a UI button when the name, without its #n, matches any visible
                // button, interactable or not. SECONDS become frames, for example 0.5 s at a
                // deltaTime of 1/60 gives 30.
                case "hold" when w.Length == 3 && Visible<Button>().Any(b => b.gameObject.name == w[1].Split('#')[0]):
                    return PressButton(w[1], (int)Math.Round(float.Parse(w[2], CultureInfo.InvariantCulture) / Time.deltaTime));
                case "hold":
                    // Otherwise it is a world touch: "hold NAME SECONDS" alone, or "hold NAME
                    // SECONDS X TO" to move on to TO, where the fourth word is not read. With one
                    // name the start and end are equal and the phase is Moved, so Touches skips
                    // the move and the finger only rests.
                    return Touches(w[1], w.Length > 3 ? w[3] : w[1], 15, TouchPhase.Moved, holdFrames: (int)Math.Round(float.Parse(w[2], CultureInfo.InvariantCulture) / Time.deltaTime));
                case "drag":
                    // Four numbers make a pixel swipe. Any other form uses the first two words as
                    // names.
                    if (w.Length == 5) return Swipe(Pixel(w[1], w[2]).Value, Pixel(w[3], w[4]).Value);
                    // A drag that starts on a visible button is a drag out of the bag panel onto
                    // an object. Otherwise a world piece is carried over 15 frames.
                    return Visible<Button>().Any(b => b.gameObject.name == w[1].Split('#')[0]) ? DragOutOfPanel(w[1], w[2]) : Touches(w[1], w[2], 15, TouchPhase.Moved);
                // The key name is parsed without regard to case. The key gets one frame of its own
                // before the settle wait.
                case "key": Input.PressKey(Enum.Parse<KeyCode>(w[1], true)); Frames(1); Wait(SettleSeconds); return "";
                // Pause gets one frame so pause handlers run before the next command. Resume only
                // broadcasts.
                case "pause": EngineLoop.Broadcast("OnApplicationPause", true); Frames(1); return "";
                case "resume": EngineLoop.Broadcast("OnApplicationPause", false); return "";
                // Returning "quit" is what ends Program's read loop. No frame runs after the
                // broadcast.
                case "quit": EngineLoop.Broadcast("OnApplicationQuit"); return "quit";
                default: return "unknown command: " + w[0];
            }
        }

        string Click(string name)
        {
            var button = ButtonOf(name);
            // This tells apart a button that exists but can't be pressed (not interactable, or
            // under a transparent CanvasGroup) from no such button. This check ignores the #n
            // part.
            if (button == null)
                return Visible<Button>().Any(b => b.gameObject.name == name.Split('#')[0]) ? "button " + name + " does not respond" : "no button " + name + " on the screen";
            // A click is a press held for zero frames, with onClick run on the lift.
            return FingerOnButton(button, 0, click: true);
        }

        string Slide(string name, float value)
        {
            // The slider is matched by its exact name, with no #n, and must be interactable. Its
            // value is set directly rather than through a touch.
            var slider = Visible<Slider>().FirstOrDefault(s => s.gameObject.name == name && s.IsInteractable());
            if (slider == null) return "no slider " + name + " on the screen";
            slider.value = value;
            Wait(SettleSeconds);
            return "";
        }

        string TapAt(Vector2 pixel)
        {
            // A tap is Began in one frame and Ended in the next at the same pixel, with no Moved
            // phase between them, so nothing reads it as a drag.
            Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Began, position = pixel, deltaTime = Time.deltaTime });
            EngineLoop.RunFrame();
            Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = pixel, deltaTime = Time.deltaTime });
            EngineLoop.RunFrame();
            Wait(SettleSeconds);
            return "";
        }

        /// <summary>
        /// Reach returns a refusal or null, and the tap runs only on null.
        /// </summary>
        string TapObject(string name) => Reach(name, out Vector2 p) ?? TapAt(p);

        /// <summary>
        /// Where a finger touches a world object on the screen, or why it can't: there is no such object, or it is beyond
        /// the screen's left or right edge (a finger reaches only what the screen shows; a swipe of the camera brings it in).
        /// </summary>
        static string Reach(string name, out Vector2 p)
        {
            Vector2? at = ScreenPointOf(name);
            p = at ?? Vector2.zero;
            if (at == null) return "no object " + name + " on the screen";
            // Only x is checked against the screen. A point above or below the screen is still
            // touched.
            return p.x < 0 ? "object " + name + " is off the screen to the left" : p.x >= Screen.width ? "object " + name + " is off the screen to the right" : null;
        }

        /// <summary>Where a world object's collider stands on the screen, through the camera.</summary>
        static Collider2D ColliderOf(string name)
        {
            int nth = 1;
            // "Name#2" picks the second visible collider with that name, counted from 1. Without
            // "#", the first is picked. Text after "#" that is not a number throws.
            if (name.Contains('#')) { nth = int.Parse(name.Substring(name.IndexOf('#') + 1)); name = name.Substring(0, name.IndexOf('#')); }
            // The count runs over every visible collider. Show's object list leaves out the
            // Untagged and DecoTile colliders.
            return Visible<Collider2D>().Where(c => c.gameObject.name == name).Skip(nth - 1).FirstOrDefault();
        }

        static Vector2? ScreenPointOf(string name)
        {
            var col = ColliderOf(name);
            if (col == null || Camera.main == null) return null;
            Vector3 s = col.transform.lossyScale;
            Vector2 centre = col.offset;
            // Only a polygon adds the mean of its points to the offset. For example, a square with
            // corners at (0,0) and (2,2) adds (1,1).
            if (col is PolygonCollider2D poly && poly.points.Length > 0)
                centre += new Vector2(poly.points.Average(q => q.x), poly.points.Average(q => q.y));
            // The centre is scaled by the lossy x and y scale, ignoring rotation, and added to the
            // transform's position before projection. With a scale of 0.5, (1,1) becomes
            // +(0.5,0.5) in world units.
            Vector3 p = Camera.main.WorldToScreenPoint(col.transform.position + new Vector3(centre.x * s.x, centre.y * s.y, 0));
            return new Vector2(p.x, p.y);
        }

        /// <summary>
        /// Both numbers use the invariant culture. The nullable result fits the point overload of
        /// Touches.
        /// </summary>
        static Vector2? Pixel(string x, string y) => new Vector2(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture));

        /// <summary>A touch that begins on one object, is held there for some frames, moves to another over the given frames, and ends.</summary>
        string Touches(string from, string to, int frames, TouchPhase middle, int holdFrames = 0)
        {
            string refusedFrom = Reach(from, out Vector2 a), refusedTo = Reach(to, out Vector2 b);
            // Both ends are checked before any touch is queued. When both are refused, the start's
            // message is the one returned.
            if ((refusedFrom ?? refusedTo) is string refused) return refused;
            // the finger that grabbed the piece moves it by as much as it moves: its base lands on the target
            if (from != to) b = a + (b - (Vector2)Camera.main.WorldToScreenPoint(ColliderOf(from).transform.position));
            return Touches(a, b, frames, middle, holdFrames);
        }

        /// <summary>A touch that begins at one point, is held, moves toward another over the given frames, and ends there.</summary>
        string Touches(Vector2? a, Vector2? b, int frames, TouchPhase middle, int holdFrames = 0)
        {
            // Both points must have values. The world-object overload and the pixel drag always
            // pass them.
            Vector2 last = a.Value;
            Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Began, position = last, deltaTime = Time.deltaTime });
            EngineLoop.RunFrame();
            for (int i = 0; i < holdFrames; i++)
            {
                Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Stationary, position = last, deltaTime = Time.deltaTime });
                EngineLoop.RunFrame();
            }
            // Equal ends with Moved make a still press, so no Moved touch is sent. A Stationary
            // middle always goes through MoveFinger, which then sends only resting frames.
            if (a.Value != b.Value || middle == TouchPhase.Stationary) MoveFinger(ref last, b.Value, frames, middle);
            Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = last, deltaTime = Time.deltaTime });
            EngineLoop.RunFrame();
            Wait(SettleSeconds);
            return "";
        }

        /// <summary>A swipe across the screen, as a player flicks it: a fifth of a second, the finger lifting at the end while it still moves.</summary>
        string Swipe(Vector2 from, Vector2 to)
        {
            const int frames = 6;
            Vector2 last = from;
            Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Began, position = last, deltaTime = Time.deltaTime });
            EngineLoop.RunFrame();
            // The first five sixths of the way go over five Moved frames. rest is false, so no
            // zero-delta frame slows the flick. From (0,0) to (600,0), the finger passes 100 to
            // 500.
            MoveFinger(ref last, from + (to - from) * ((frames - 1f) / frames), frames - 1, TouchPhase.Moved, rest: false);
            // The lift happens at the target and still carries the last sixth as its delta (100 in
            // the example), so code reading the lifting touch sees the finger moving.
            Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = to, deltaPosition = to - last, deltaTime = Time.deltaTime });
            EngineLoop.RunFrame();
            Wait(SettleSeconds);
            return "";
        }

        /// <summary>
        /// The move is split into equal straight steps, one frame each. Each step carries its delta
        /// from the previous position. last is updated by ref, so the caller's next touch carries
        /// on from where the finger is. Zero frames sends nothing.
        /// </summary>
        static void MoveFinger(ref Vector2 last, Vector2 to, int frames, TouchPhase phase, bool rest = true)
        {
            Vector2 from = last;
            for (int i = 1; i <= frames; i++)
            {
                Vector2 next = from + (to - from) * ((float)i / frames);
                Input.AddTouch(new Touch { fingerId = 0, phase = phase, position = next, deltaPosition = next - last, deltaTime = Time.deltaTime });
                EngineLoop.RunFrame();
                last = next;
            }
            // the finger comes to rest where it is
            if (phase == TouchPhase.Moved && rest)
            {
                Input.AddTouch(new Touch { fingerId = 0, phase = phase, position = last, deltaPosition = Vector2.zero, deltaTime = Time.deltaTime });
                EngineLoop.RunFrame();
            }
        }

        static Button ButtonOf(string buttonName)
        {
            // This uses the same #n rule as ColliderOf, but counts only the buttons ShownButtons
            // yields. Show numbers each name's group in that same order, so "Name#2" is the second
            // one Show lists.
            int nth = buttonName.Contains('#') ? int.Parse(buttonName.Substring(buttonName.IndexOf('#') + 1)) : 1;
            string name = buttonName.Split('#')[0];
            return ShownButtons().Where(b => b.gameObject.name == name).Skip(nth - 1).FirstOrDefault();
        }

        /// <summary>The finger presses a UI button (such as a bag slot), holds it there and lifts.</summary>
        string PressButton(string buttonName, int holdFrames)
        {
            var button = ButtonOf(buttonName);
            return button == null ? "no button " + buttonName + " on the screen" : FingerOnButton(button, holdFrames, click: false);
        }

        /// <summary>A finger on a UI button: down (pointer-down handlers), held, then up, when a click runs the button's onClick.</summary>
        string FingerOnButton(Button button, int holdFrames, bool click)
        {
            // The pixel does not depend on the button. The pointerOverUI flag stays raised from
            // the press until after the lifting frame, then drops before the settle wait.
            var at = new Vector2(Screen.width / 2f, Screen.height - 20f);
            UnityEngine.EventSystems.EventSystem.pointerOverUI = true;
            Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Began, position = at, deltaTime = Time.deltaTime });
            // Pointer-down handlers are called by hand in the frame of the Began touch, before it
            // runs.
            foreach (var handler in button.GetComponents<UnityEngine.EventSystems.IPointerDownHandler>())
                handler.OnPointerDown(new UnityEngine.EventSystems.PointerEventData());
            EngineLoop.RunFrame();
            // Moving to the same spot with Stationary sends holdFrames resting touches. Zero sends
            // none.
            MoveFinger(ref at, at, holdFrames, TouchPhase.Stationary);
            // as the EventSystem clicks on the lift, in the frame whose Input holds the lifting touch
            Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = at, deltaTime = Time.deltaTime });
            // A hold (click false) never invokes onClick. Only the lift in a click does.
            if (click) button.Click();
            EngineLoop.RunFrame();
            UnityEngine.EventSystems.EventSystem.pointerOverUI = false;
            Wait(SettleSeconds);
            return "";
        }

        /// <summary>
        /// The finger presses a UI button (the bag's slot), holds it, then slides off its panel and on to a world object,
        /// where it lifts. UI positions are not laid out here, so the press is taken to be at the target's place on the screen.
        /// </summary>
        string DragOutOfPanel(string buttonName, string to)
        {
            var button = ButtonOf(buttonName);
            if (button == null) return "no button " + buttonName + " on the screen";
            if (Reach(to, out Vector2 target) is string refused) return refused;
            // The press starts 120 px below the target. For a target at (400,300), it begins at
            // (400,180), rises to (400,220), then goes on to (400,300).
            Vector2 last = target + new Vector2(0, -120);
            Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Began, position = last, deltaTime = Time.deltaTime });
            foreach (var handler in button.GetComponents<UnityEngine.EventSystems.IPointerDownHandler>())
                handler.OnPointerDown(new UnityEngine.EventSystems.PointerEventData());
            EngineLoop.RunFrame();
            // A 20-frame hold before moving makes the press read as a long press on the slot.
            for (int i = 0; i < 20; i++)
            {
                Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Stationary, position = last, deltaTime = Time.deltaTime });
                EngineLoop.RunFrame();
            }
            MoveFinger(ref last, last + new Vector2(0, 40), 3, TouchPhase.Moved);
            // Pointer-exit is sent to handlers on the button and its parents once the finger has
            // moved, as if it had left the panel.
            foreach (var handler in button.GetComponentsInParent<UnityEngine.EventSystems.IPointerExitHandler>())
                handler.OnPointerExit(new UnityEngine.EventSystems.PointerEventData());
            // The finger then rests 12 frames and travels 15 frames to the target. That move ends
            // with a zero-delta frame before the lift.
            MoveFinger(ref last, last, 12, TouchPhase.Stationary);
            MoveFinger(ref last, target, 15, TouchPhase.Moved);
            Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = last, deltaTime = Time.deltaTime });
            EngineLoop.RunFrame();
            Wait(SettleSeconds);
            return "";
        }

        /// <summary>
        /// Components must sit on an object that is active in the hierarchy. Those that are
        /// Behaviours must also be enabled.
        /// </summary>
        static IEnumerable<T> Visible<T>() where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled));

        /// <summary>The buttons a player can press, as show lists and numbers them and click finds them.</summary>
        static IEnumerable<Button> ShownButtons() => Visible<Button>().Where(b => b.IsInteractable() && !Hidden(b.transform));

        /// <summary>The main game's state as the screen shows it: sub-scene, camera, coins, open panels, map marker, world objects.</summary>
        static void ShowMainGame(StringBuilder sb)
        {
            int sub = MainManager.Instance.CurActiveSubsceneId;
            // A sub-scene id outside the names table prints as "?".
            sb.AppendLine($"  sub-scene: {sub} ({(sub >= 0 && sub < MainGameScene.SubsceneNames.Length ? MainGameScene.SubsceneNames[sub] : "?")})");
            sb.AppendLine($"  camera x: {Camera.main.transform.position.x.ToString("F2", CultureInfo.InvariantCulture)}");
            if (PlayerDataManager.Instance != null) sb.AppendLine($"  coins: {PlayerDataManager.Instance.playerCoin}");
            // Main panels are searched including inactive ones, and named by the panel
            // MainGameScene.GetPanel gives for each. Item-detail panels are searched only among
            // active objects.
            var open = UnityEngine.Object.FindObjectsOfType<UIRelated.MainPanelCtrlBase>(true).Where(p => p.IsPanelOn).Select(p => MainGameScene.GetPanel(p).name)
                .Concat(UnityEngine.Object.FindObjectsOfType<InventoryRelated.PanelCtrl_ItemDetails>().Where(p => p.IsPanelOn).Select(p => p.gameObject.name));
            sb.AppendLine("  panels open: " + (open.Any() ? string.Join(", ", open) : "none"));
            foreach (var marker in Visible<UIRelated.MapCurPosIndicator>())
            {
                // The marker's node is the map node whose local position plus the marker's posBias
                // equals the marker's own local position. One line is printed per visible marker.
                var node = Visible<UIRelated.MapNodeBtn>().FirstOrDefault(n => (Vector2)n.transform.localPosition + marker.posBias == (Vector2)marker.transform.localPosition);
                sb.AppendLine("  map marker: " + (node != null ? node.gameObject.name : "none"));
            }
            // The section is printed as a number and a name from SectionNames at section + 1, so
            // -1 reads "none" and 2 reads "day".
            if (GameTimer.Instance != null)
                sb.AppendLine($"  clock: {GameTimer.Instance.SystemTimeNow:HH:mm}, section {GameTimer.Instance.CurTimeSection} ({SectionNames[GameTimer.Instance.CurTimeSection + 1]}), day {GameTimer.Instance.XdayInGame}");
            if (LightRelated.SunLightSystem.Instance != null)
            {
                // The colour is of the first Light2D found and is empty when there is none.
                var light = UnityEngine.Object.FindObjectOfType<UnityEngine.Experimental.Rendering.Universal.Light2D>();
                sb.AppendLine($"  light: section {LightRelated.SunLightSystem.Instance.DisplayedTimeSection}, colour {light?.color}");
            }
            // GetComponentsInChildren includes the furniture itself, so its own name is listed too
            // when it ends in "Light".
            var time = Visible<LightRelated.ObjBasedOnTimeSec>().Select(o => o.gameObject.name)
                .Concat(Visible<LightRelated.FurnitureLight>().SelectMany(f => f.GetComponentsInChildren<Transform>()).Where(t => t.gameObject.name.EndsWith("Light")).Select(t => t.gameObject.name));
            sb.AppendLine("  time objects: " + (time.Any() ? string.Join(", ", time) : "none"));
            // Only the clip names of sources that are playing now are listed.
            var music = Visible<SoundRelated.BgmManager>().SelectMany(b => b.GetComponentsInChildren<AudioSource>()).Where(a => a.isPlaying).Select(a => a.clip.name);
            sb.AppendLine("  music: " + (music.Any() ? string.Join(", ", music) : "none"));
            var bgmManager = UnityEngine.Object.FindObjectOfType<SoundRelated.BgmManager>();
            if (bgmManager != null && SoundRelated.SoundEfxManager.Instance != null)
                sb.AppendLine($"  volumes: music {bgmManager.BgmSliderVolume.ToString("F2", CultureInfo.InvariantCulture)}, sound effects {SoundRelated.SoundEfxManager.Instance.SoundExfVolume.ToString("F2", CultureInfo.InvariantCulture)}");
            if (UIRelated.MainUIManager.Instance != null) sb.AppendLine("  deco mode: " + (UIRelated.MainUIManager.Instance.IsDecoModeOn ? "on" : "off"));
            // A piece with no tile prints "nothing". Otherwise it names the floor's set holder or
            // the piece carrying it. The depth is the z of its first child collider, or 0 when
            // there is none.
            foreach (var m in Visible<CustomDecorationRelated.ObjectMovable>())
                sb.AppendLine($"  piece {m.gameObject.name} ({m.LinkedItem.ItemNameInGame}) at tile {m.CurPosTile?.TileCoord} of " +
                    (m.CurPosTile == null ? "nothing" : m.IsOnFloor ? m.CurPosTile.MySetHolder.gameObject.name : m.CarriedByMovObj.gameObject.name) + $", facing {m.FacingDirec}, order {m.CurSortingOrder}, depth {(m.GetComponentInChildren<Collider2D>()?.transform.position.z ?? 0f).ToString("F2", CultureInfo.InvariantCulture)}");
            // The lamp, e-bike, TV and bed are named after the transform two levels up. For the
            // bed, that is where its ObjectMovable is read.
            foreach (var light in Visible<CustomDecorationRelated.ObjMovInteract_SimpleLight>())
                sb.AppendLine($"  lamp {light.transform.parent.parent.gameObject.name}: light {(light.IsLightOn ? "on" : "off")}");
            foreach (var bike in Visible<CustomDecorationRelated.ObjMovInteract_eBycicleLight>())
                sb.AppendLine($"  e-bike {bike.transform.parent.parent.gameObject.name}: light {(bike.IsLightOn ? "on, beam " + (bike.transform.Find("BikeBeam/BeamFront").gameObject.activeSelf ? "front" : "back") : "off")}");
            foreach (var tv in Visible<CustomDecorationRelated.ObjMovInteract_TV>())
                sb.AppendLine($"  tv {tv.transform.parent.parent.gameObject.name}: " + (tv.IsTVOn ? "channel " + tv.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().AnimationName : "off"));
            foreach (var paper in Visible<CustomDecorationRelated.ObjSurfPaper>())
                sb.AppendLine($"  surface {paper.gameObject.name}: paper {paper.CurItemId} [{paper.GetComponentsInChildren<SpriteRenderer>().FirstOrDefault(r => r.sprite != null)?.sprite.name}]");
            // A bed without a tile is marked as a preview.
            foreach (var bed in Visible<CustomDecorationRelated.ObjMovInteract_Bed>())
                sb.AppendLine($"  bed {bed.transform.parent.parent.gameObject.name}: pillow {bed.MyStates[0]}, quilt {bed.MyStates[1]}, flag {bed.MyStates[2]}" +
                    (bed.transform.parent.parent.GetComponent<CustomDecorationRelated.ObjectMovable>().CurPosTile == null ? " (preview)" : ""));
            foreach (var key in Visible<MusicInstrumentRelated.MIKeyCtrl>())
                foreach (var sound in key.GetComponents<AudioSource>().Where(a => a.isPlaying))
                    sb.AppendLine($"  key {key.gameObject.name} playing {sound.clip.name}");
            foreach (var clock in Visible<CustomDecorationRelated.ClockTimeDisplayCtrl>())
                sb.AppendLine($"  wall clock: hour hand {clock.transform.Find("HourHand").eulerAngles.z.ToString("F1", CultureInfo.InvariantCulture)}°, minute hand {clock.transform.Find("MinuteHand").eulerAngles.z.ToString("F1", CultureInfo.InvariantCulture)}°");
            // A negative x scale prints as facing right.
            foreach (var npc in Visible<DlgRelated.NPCDlgCtrlV4>())
            {
                var anim = npc.GetComponentsInChildren<Spine.Unity.SkeletonAnimation>().FirstOrDefault(a => a.gameObject.activeInHierarchy);
                sb.AppendLine($"  npc {npc.gameObject.name} at ({npc.transform.position.x.ToString("F2", CultureInfo.InvariantCulture)}, {npc.transform.position.y.ToString("F2", CultureInfo.InvariantCulture)}), " +
                    $"anim {anim?.AnimationName ?? "none"}, facing {(npc.transform.localScale.x < 0 ? "right" : "left")}, order {npc.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder}");
            }
            if (DlgRelated.DlgManagerV3.Instance != null && DlgRelated.DlgManagerV3.Instance.IsDuringDialog) sb.AppendLine("  talking");
            // The private phase field is read by reflection and compared by its printed name. The
            // field's type never needs to be known here.
            var phase = typeof(TutorialRelated.TutorialElem_SingleClick).GetField("myWorkPhase", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            foreach (var tutorial in Visible<TutorialRelated.TutorialElem_SingleClick>().Where(t => phase.GetValue(t).ToString() == "LaunchedAndFollowing"))
                sb.AppendLine("  tutorial spotlight on " + tutorial.gameObject.name);
            // Entries are taken from inactive objects too, as long as they sit directly under
            // BlogHolder. The last Text, inactive ones included, is printed as the body, after the
            // date as x-y-z.
            foreach (var blog in UnityEngine.Object.FindObjectsOfType<BlogRelated.BlogMonoEntryV2>(true).Where(b => b.transform.parent?.gameObject.name == "BlogHolder"))
                sb.AppendLine($"  handbook blog {blog.myId} ({blog.ActivatedDate.x}-{blog.ActivatedDate.y}-{blog.ActivatedDate.z}): {blog.GetComponentsInChildren<Text>(true).Last().text}");
            if (GameObject.Find("ReminderMarker") is GameObject dot && dot.activeInHierarchy) sb.AppendLine("  handbook reminder dot");
            // The count covers only free tiles whose grid is shown.
            int grid = Visible<CustomDecorationRelated.TileContainer>().Count(t => t.IsGridDisplayOn && !t.IsOccupied);
            if (grid > 0) sb.AppendLine($"  deco grid shown on {grid} tiles");
            var cards = Visible<MiniGameRelated.FlipCardSingleCtrl>().ToList();
            if (cards.Count > 0)
                sb.AppendLine("  cards: " + string.Join(" ", cards.Select(c => c.gameObject.name + "=" +
                    (c.CheckIfCleared() ? "cleared" : c.myFrontImg.enabled ? c.myFrontImg.sprite?.name : "back"))));
            // Colliders tagged Untagged or DecoTile are left out, and the rest are grouped by
            // name. The #n suffix appears only when a name repeats, and the art is the first
            // sprite on the collider or its children.
            foreach (var group in Visible<Collider2D>().Where(c => c.gameObject.tag != "Untagged" && c.gameObject.tag != "DecoTile").GroupBy(c => c.gameObject.name))
            {
                int n = 0;
                foreach (var col in group)
                {
                    string art = col.GetComponentsInChildren<SpriteRenderer>().FirstOrDefault(r => r.sprite != null)?.sprite.name;
                    sb.AppendLine($"  object {col.gameObject.name}{(group.Count() > 1 ? "#" + ++n : "")}" + (art == null ? "" : $" [{art}]"));
                }
            }
        }

        /// <summary>
        /// This is indexed by time section + 1, so entry 0 covers section -1.
        /// </summary>
        static readonly string[] SectionNames = { "none", "night", "sunrise", "day", "sunset" };

        static bool Hidden(Transform t)
        {
            // The walk starts at t itself and climbs to the root. Any CanvasGroup with alpha at or
            // below zero hides everything under it.
            for (; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.alpha <= 0f) return true;
            return false;
        }

        /// <summary>The active scene, and every visible text and interactable button.</summary>
        public string Show()
        {
            var sb = new StringBuilder();
            int index = SceneManager.GetActiveScene().buildIndex;
            // The index is printed as its SceneLevel member, or as a bare number when there is no
            // such member.
            sb.AppendLine($"scene: {(SceneLevel)index} ({index})");
            foreach (Text t in Visible<Text>())
            {
                // Labels inside interactable buttons are left out because they print on the
                // button's own line. A label inside a disabled button still prints.
                if (string.IsNullOrEmpty(t.text) || (t.GetComponentInParent<Button>() is Button owner && owner.IsInteractable())) continue;
                // Text fully hidden by a CanvasGroup or a fully transparent colour is skipped.
                if (Hidden(t.transform) || t.color.a <= 0f) continue;
                sb.AppendLine($"  text {t.gameObject.name}: {t.text}");
            }
            foreach (Slider s in Visible<Slider>())
                sb.AppendLine($"  {(s.interactable ? "slider" : "progress")} {s.gameObject.name}: {s.normalizedValue.ToString("F2", CultureInfo.InvariantCulture)}");
            if (MainManager.Instance != null) ShowMainGame(sb);
            foreach (var editor in Visible<FastProtoCodes.BlogEditor>())
            {
                // In the blog editor tool, every element of the destination asset is printed with
                // its type, order and position.
                sb.AppendLine($"  blog data {editor.blogWriteDestination.name}: " + string.Join(", ", editor.blogWriteDestination.myElems.Select(e => $"type {e.myElemType} order {e.sortingOrder} at {e.localPos}")));
                foreach (var rebuilt in editor.blogHolder.GetComponentsInChildren<FastProtoCodes.BlogMonoEntry>(true))
                    sb.AppendLine($"  rebuilt blog {rebuilt.myId} (hidden: {!rebuilt.gameObject.activeInHierarchy}): " + string.Join(", ", rebuilt.transform.Cast<Transform>().Select(c =>
                        $"{c.gameObject.name} at {c.localPosition}" + (c.GetComponentInChildren<Text>(true) is Text t ? " \"" + t.text + "\"" : "") + (c.GetComponent<Image>()?.sprite is Sprite sp ? " [" + sp.name + "]" : ""))));
            }
            foreach (var recorder in Visible<DlgRelated.NPCDataRecorder>())
            {
                // In the NPC recorder tool, the recorded collider points print first, then each
                // spawned child's sprite and polygon points.
                sb.AppendLine($"  npc data {recorder.npcDataToBeRecorded.name}: points {string.Join(" ", recorder.npcDataToBeRecorded.MyColliderPoints.Select(p => p.ToString()))}");
                foreach (Transform spawned in recorder.transform)
                    sb.AppendLine($"  spawned {spawned.gameObject.name} [{spawned.GetComponent<SpriteRenderer>().sprite?.name}]: points {string.Join(" ", spawned.GetComponent<PolygonCollider2D>().points.Select(p => p.ToString()))}");
            }
            // Buttons are numbered #1, #2 within a repeated name in the order ButtonOf counts
            // them, so a listed "Name#2" can be typed back into click or hold.
            foreach (var group in ShownButtons().GroupBy(b => b.gameObject.name))
            {
                int n = 0;
                foreach (Button b in group)
                {
                    string label = b.GetComponentInChildren<Text>()?.text;
                    // The art comes from the first enabled child Image with a sprite, skipping the
                    // button's own Image.
                    string art = b.GetComponentsInChildren<Image>().FirstOrDefault(i => i.gameObject != b.gameObject && i.enabled && i.sprite != null)?.sprite.name;
                    sb.AppendLine($"  button {b.gameObject.name}{(group.Count() > 1 ? "#" + ++n : "")}" + (string.IsNullOrEmpty(label) ? "" : $": {label}") + (art == null ? "" : $" [{art}]"));
                }
            }
            // TrimEnd drops the last newline so Program prints no blank line.
            return sb.ToString().TrimEnd();
        }
    }
}
