/*
 * Shows one speech bubble with a name tag, sizing it from an estimate of its text width, placing
 * it from an anchor point and corner mode, and keeping it inside the screen horizontally. A caller
 * sets anchor, speaker and content, then calls PrepareForFadingIn. Update then drives a phase
 * machine: one PreFadeIn frame lays out the bubble and starts typing, FadingIn blends colours to
 * their inspector values while characters are revealed, and FadingOut, started by FadeOut directly
 * or after a delay, blends to transparent and destroys the object. Two texts are used: a hidden
 * one holding the full content for layout, and a visible one holding the typed part.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using InventoryRelated;
using SoundRelated;

namespace DlgRelated{
    public class SingleBubbleBoxV3 : MonoBehaviour {
        // fields of bubble box
        [SerializeField]
        private GameObject bubbleBox;
        [SerializeField]
        private RectTransform bubbleBoxRect;
        [SerializeField]
        private Text bubbleTextHidden;
        [SerializeField]
        private Text bubbleTextForDisplay;
        [SerializeField]
        private HorizontalLayoutGroup bubbleLayoutGroup;
        /// <summary>
        /// Inspector colour of the visible text, captured in Start before the text is made
        /// transparent; fade-in blends towards it.
        /// </summary>
        private Color textPresetColor;

        // name tag
        [SerializeField]
        private GameObject nameBox;
        [SerializeField]
        private RectTransform nameBoxRect;
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private HorizontalLayoutGroup nameLayoutGroup;
        /// <summary>
        /// Inspector colour of the name text, captured in Start; fade-in blends towards it at twice
        /// the bubble rate.
        /// </summary>
        private Color namePresetColor;



        // Lifetime is set by external invoking to ensure dynamic control
        private float lifeTime = 3f;
        /// <summary>
        /// Chooses which corner of the bubble sits on myAnchorPos; read in UpdateBubbleData.
        /// </summary>
        private BubbleAnchorMode myAnchorMode;
        private Vector3 myAnchorPos;

        // data for bubble-box 
        public float horiWrapWidth = 600f;
        /// <summary>
        /// Upper limit, in estimated pixels, for the name text width; shorter names shrink below
        /// it. horiWrapWidth caps the bubble text the same way.
        /// </summary>
        public float horiWarpWidthNameTag = 100;
        private string speakerName;
        private int speakerID;

        // phases control
        private enum BubbleBoxPhase{ Hidden, FadingIn, Shown, FadingOut, PreFadeIn, PreFadeIn2 }
        /// <summary>
        /// Starts as Hidden, the enum's first member, until PrepareForFadingIn sets PreFadeIn;
        /// Update dispatches on it.
        /// </summary>
        private BubbleBoxPhase phase;
        /// <summary>
        /// Used as a per-second Lerp factor: at 60 frames per second each frame closes about 5/60,
        /// roughly 8%, of the remaining colour gap, so the approach slows as it nears the target.
        /// </summary>
        private float fadeInSpeed = 5f; // hard setting
        private Color bubbleBoxImageShowingColor;
        private Color bubbleBoxImageClearColor;
        [SerializeField]
        private Image bubbleBoxImage;
        /// <summary>
        /// Twice fadeInSpeed, so fading out converges in roughly half the time.
        /// </summary>
        private float fadeOutSpeed = 10f;

        private Color nameBoxImageShowingColor;
        private Color nameBoxImageClearColor;
        [SerializeField]
        private Image nameBoxImage;

        public Vector2 nameTageBias = new Vector2(0,200); // hard coded - relative bias between the name-box and the bubble-box


        // font setting
        public int presetFontSize = 48;

        // typing effects
        private int curTypingContentLength = 0;
        /// <summary>
        /// curTypingContentLength counts characters revealed so far; fullTypingContentLength is the
        /// hidden text length taken when typing starts, and typing finishes when the two are equal.
        /// </summary>
        private int fullTypingContentLength = 0;
        private enum TypingPhase{ Inactive, Typing, Done }
        private TypingPhase myTypingPhase = TypingPhase.Inactive;
        /// <summary>
        /// Typing advances one step every this many frames; with 2, a 30-character line needs 31
        /// steps, the last copying the full text, so about 62 frames.
        /// </summary>
        [SerializeField]
        private int framesPerTypingUpdate = 2;
        private int curFrameForTyping = 0;
        /// <summary>
        /// Counts typing steps, not frames: with 3 and 2 frames per step, the typing sound plays
        /// once every 6 frames while typing.
        /// </summary>
        [SerializeField]
        private int typingSoundFreqDivider = 3;
        private int curFrameForTypingSound = 0;
        [SerializeField]
        private float typingSoundVolume = 0.5f;
        /// <summary>
        /// Limits the extra layout pass in FadingInProcess to the first fade-in frame; reset by
        /// PrepareForFadingIn.
        /// </summary>
        private bool hasUpdatedInFading = false;

        /// <summary>
        /// Runs after Awake, so font sizes are already set; records the inspector colours as the
        /// fully shown targets and makes the box, texts and name tag transparent so fade-in starts
        /// from zero alpha.
        /// </summary>
        void Start(){
            // Set color-transparency values
            bubbleBoxImageShowingColor = bubbleBoxImage.color;
            Color clear_col_box = bubbleBoxImageShowingColor;
            clear_col_box.a = 0f;
            bubbleBoxImageClearColor = clear_col_box;
            bubbleBoxImage.color = bubbleBoxImageClearColor;

            this.textPresetColor = this.bubbleTextForDisplay.color;
            // The hidden text is never coloured again; it only carries the full content so layout
            // and rect sizes reflect the whole line.
            this.bubbleTextHidden.color = Color.clear;
            this.bubbleTextForDisplay.color = Color.clear;


            // name box alpha set
            nameBoxImageShowingColor = nameBoxImage.color;
            Color clear_col_name_box = nameBoxImageShowingColor;
            clear_col_name_box.a = 0f;
            nameBoxImageClearColor = clear_col_name_box;
            nameBoxImage.color = nameBoxImageClearColor;

            namePresetColor = nameText.color;
            Color clear_col_name_text = namePresetColor;
            clear_col_name_text.a = 0f;
            nameText.color = clear_col_name_text;
        }

        private void TEST_DebugBox(){
            RectTransform sp = this.nameBoxRect;
            Debug.Log("name:" + speakerName + "; size:" + sp.sizeDelta.ToString());
        }

        /// <summary>
        /// Fade steps run before typing, so on the frame FadingIn ends the phase is already Shown
        /// and typing still runs; in PreFadeIn, Hidden and FadingOut no typing happens.
        /// </summary>
        void Update(){
            if(phase == BubbleBoxPhase.FadingIn){
                FadingInProcess();
            } else if(phase == BubbleBoxPhase.FadingOut){
                FadingOutProcess();
            } else if(phase == BubbleBoxPhase.PreFadeIn){
                PreFadeInAdjustment();
            }

            if(phase == BubbleBoxPhase.FadingIn || phase == BubbleBoxPhase.Shown){
                UpdateTyping();
            }
        }

        /// <summary>
        /// are we currently typing?
        /// </summary>
        public bool IsTyping{
            get{
                return this.myTypingPhase == TypingPhase.Typing;
            }
        }
        
        /// <summary>
        /// Each step either finishes or shows the first curTypingContentLength characters and then
        /// increments. Example: for "Hi" the steps show "", then "H", then the finishing step shows
        /// "Hi" and sets Done.
        /// </summary>
        private void UpdateTyping(){
            // frame-based iteration. jump out once not the case.
            this.curFrameForTyping++;
            // Frame gate: returns early on frames between steps and resets the counter when a step
            // is due.
            if(curFrameForTyping >= framesPerTypingUpdate){
                curFrameForTyping = 0;
            } else { return; }

            // main alg
            if(this.myTypingPhase == TypingPhase.Typing){
                // typing sound frequency control - done here
                this.curFrameForTypingSound++;
                if(curFrameForTypingSound >= typingSoundFreqDivider){
                    SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.DlgTyping, typingSoundVolume);
                    curFrameForTypingSound = 0;
                }

                // Finishing step: the visible text becomes exactly the hidden text, which also
                // drops the colour tags added in the English branch.
                if(curTypingContentLength == fullTypingContentLength){
                    bubbleTextForDisplay.text = bubbleTextHidden.text; // just in case of tu-ge bug
                    myTypingPhase = TypingPhase.Done;
                } else {
                    // For English the whole string is always shown, but everything after the
                    // reveal index is wrapped in a transparent colour tag, so words keep their
                    // final positions instead of re-wrapping as letters appear. Example: "Hi" at
                    // index 1 becomes "H<color=#FFFFFF00>i</color>".
                    if(LocalizationManager.Instance.IsCurrentLanguageEn()){ // special treatment for en-j because of extra 'unseen' character 'j' and 'suffix'
                        // special treatment to reduce the dithering effect when English starts typing
                        string displayed_com_str = this.bubbleTextHidden.text;
                        string string_to_insert = "<color=#FFFFFF00>";
                        string displayed_com_str_suffix = "</color>";
                        displayed_com_str += displayed_com_str_suffix;
                        int idx_to_inser = curTypingContentLength;
                        displayed_com_str = displayed_com_str.Insert(idx_to_inser, string_to_insert);
                        curTypingContentLength++;
                        bubbleTextForDisplay.text = displayed_com_str;
                    } else {
                        // Remove(n) keeps the first n characters, so at 0 the text is empty and
                        // each step adds one character.
                        string displayed_component_str = this.bubbleTextHidden.text.Remove(this.curTypingContentLength);
                        this.bubbleTextForDisplay.text = displayed_component_str;
                        this.curTypingContentLength++;
                    }
                }
            }
        }

        /// <summary>
        /// Called from PreFadeInAdjustment; the full length is read from the hidden text here, so
        /// the content must already be set.
        /// </summary>
        private void StartTyping(){
            myTypingPhase = TypingPhase.Typing;
            curTypingContentLength = 0;
            fullTypingContentLength = bubbleTextHidden.text.Length;
        }

        /// <summary>
        /// Jumping the count to the full length makes the next step that passes the frame gate
        /// write the whole hidden text and set Done; the direct UpdateTyping call may be that step,
        /// or may only advance the frame counter.
        /// </summary>
        public void SkipTyping(){
            // directly display everything AND REDET ALL CHARS ONE BY ONE so that English renders perfectly
            if(myTypingPhase == TypingPhase.Typing){
                curTypingContentLength = fullTypingContentLength;
            }
            UpdateTyping();
        }

        // this process runs once. This is a extra adjustment over the width
        private void PreFadeInAdjustment(){
            // Lays out and places the bubble while all alphas are still zero, then starts typing
            // from zero characters before fading in.
            UpdateBubbleData();
            StartTyping();
            phase = BubbleBoxPhase.FadingIn;
        }

        /// <summary>
        /// Each frame blends colours towards the shown values; once the visible text alpha is
        /// within 0.01 of 1, all four colours snap to their exact targets and the phase becomes
        /// Shown. With an opaque preset at 60 fps, alpha goes 0, 0.083, 0.16 and crosses 0.99 after
        /// about 53 frames.
        /// </summary>
        private void FadingInProcess(){
            float color_diff = Time.deltaTime * fadeInSpeed;
            bubbleTextForDisplay.color = Color.Lerp(bubbleTextForDisplay.color, this.textPresetColor, color_diff);
            bubbleBoxImage.color = Color.Lerp(bubbleBoxImage.color, bubbleBoxImageShowingColor, color_diff);

            nameText.color = Color.Lerp(nameText.color, this.namePresetColor, color_diff * 2f); // name tag appears in half the time
            nameBoxImage.color = Color.Lerp(nameBoxImage.color, nameBoxImageShowingColor, color_diff);

            if(Mathf.Abs(bubbleTextForDisplay.color.a - 1) < 0.01f){
                bubbleTextForDisplay.color = this.textPresetColor;
                bubbleBoxImage.color = this.bubbleBoxImageShowingColor;
                nameText.color = this.namePresetColor;
                nameBoxImage.color = this.nameBoxImageShowingColor;
                phase = BubbleBoxPhase.Shown;
            }

            if(!hasUpdatedInFading){ // PositionBoxes can be called independently, because the sized of the object WON'T be changed during the fade-in process
                UpdateBubbleData();
                hasUpdatedInFading = true;
            }
        }

        /// <summary>
        /// When the visible text alpha drops below 0.01 the object is destroyed, so later child
        /// scans by BubbleDlgManager no longer find it.
        /// </summary>
        private void FadingOutProcess(){
            float color_diff = Time.deltaTime * fadeOutSpeed;
            bubbleTextForDisplay.color = Color.Lerp(bubbleTextForDisplay.color, Color.clear, color_diff);
            bubbleBoxImage.color = Color.Lerp(bubbleBoxImage.color, bubbleBoxImageClearColor, color_diff);

            nameText.color = Color.Lerp(nameText.color, Color.clear, color_diff);
            nameBoxImage.color = Color.Lerp(nameBoxImage.color, nameBoxImageClearColor, color_diff);
            if(Mathf.Abs(this.bubbleTextForDisplay.color.a) < 0.01f){
                phase = BubbleBoxPhase.Hidden;
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// Call after the anchor, speaker and content setters; the layout pass on the next Update
        /// reads them.
        /// </summary>
        public void PrepareForFadingIn(){
            phase = BubbleBoxPhase.PreFadeIn;
            hasUpdatedInFading = false;
        }

        /// <summary>
        /// Font sizes are set here, before any layout, because UpdateBubbleData uses them for the
        /// width estimate and presetFontSize for padding.
        /// </summary>
        void Awake(){
            if(bubbleTextForDisplay == null){ Debug.Log("error: cannot find bubble text in " + this.name); }

            SetFontSize();
        }

        // inited by BubbleDlgManager
        public void SetLifeTime(float duration){
            lifeTime = duration;
        }

        /// <summary>
        /// Keeps the current anchor mode; only the position changes.
        /// </summary>
        public void SetAnchorPos(Vector3 anchor_pos){
            myAnchorPos = anchor_pos;
        }

        public void SetAnchorPos(Vector3 anchor_pos, BubbleAnchorMode anchor_mode){
            myAnchorPos = anchor_pos;
            myAnchorMode = anchor_mode;
        }

        /// <summary>
        /// The id is what CheckIfHasTheSameSpeakerID compares against; the name goes straight into
        /// the tag text and its width estimate.
        /// </summary>
        public void SetSpeakerNameOfTheBubble(string temp_name, int temp_id){ 
            speakerName = temp_name;
            speakerID = temp_id;
            nameText.text = temp_name; 
        }

        private void SetFontSize(){
            bubbleTextForDisplay.fontSize = this.presetFontSize;
            bubbleTextHidden.fontSize = this.presetFontSize;
            this.nameText.fontSize = this.presetFontSize;
        }

        /// <summary>
        /// Caller: PreFadeInAdjustment(), FadingInProcess()
        /// Set width and position.
        /// </summary>
        public void UpdateBubbleData(){
            RectTransform text_rect = bubbleTextHidden.rectTransform;
            RectTransform name_rect = nameText.rectTransform;
            RectTransform name_box_r = nameBoxRect;

            // Size of bubble-text box
            float content_pixel_width = this.CalculateContentWidthInDisplay(this.bubbleTextHidden);
            float content_pixel_width_name = this.CalculateContentWidthInDisplay(this.nameText);
            float quoted_width = horiWrapWidth;
            if(this.horiWrapWidth > content_pixel_width){ quoted_width = content_pixel_width; }
            float quoted_width_for_name = this.horiWarpWidthNameTag;
            if(this.horiWarpWidthNameTag > content_pixel_width_name){ quoted_width_for_name = content_pixel_width_name; }

            // Only the width is set; the rect keeps its current height.
            text_rect.sizeDelta = new Vector2(quoted_width, text_rect.sizeDelta.y);

            name_rect.sizeDelta = new Vector2(quoted_width_for_name, name_box_r.sizeDelta.y);

            // height and width of the object after _horizontal layout group_ additional process --> Outer parent UI component: [horizontal layout group]
            float u = this.presetFontSize;
            HorizontalLayoutGroup bubble_layout = this.bubbleLayoutGroup; // a bit faster
            bubble_layout.padding.left = Mathf.FloorToInt(1f*u);
            bubble_layout.padding.right = Mathf.FloorToInt(1f*u);
            bubble_layout.padding.top = Mathf.FloorToInt(0.5f*u);
            bubble_layout.padding.bottom = Mathf.FloorToInt(0.5f*u);
            float my_total_wid_padding = bubble_layout.padding.horizontal; // width padding
            float my_total_hei_padding = bubble_layout.padding.vertical; // height padding
            float my_total_width = quoted_width + my_total_wid_padding;
            float my_total_height = text_rect.sizeDelta.y + my_total_hei_padding;

            // name tage
            HorizontalLayoutGroup name_layout = this.nameLayoutGroup;
            float my_total_wid_padding_name = name_layout.padding.horizontal;
            float my_total_hei_padding_name = name_layout.padding.vertical;
            float my_total_width_name = quoted_width_for_name + my_total_wid_padding_name;
            float my_total_height_name = name_rect.sizeDelta.y + my_total_hei_padding_name;

            
            // Puts the tag's left edge on the bubble's left edge and its bottom on the bubble's
            // top edge, then offsets it by nameTageBias.
            Vector3 temp_nametag_localpos = new Vector3(
                -1f*my_total_width*0.5f + my_total_width_name*0.5f + nameTageBias.x,
                 1f*my_total_height*0.5f + my_total_height_name*0.5f + nameTageBias.y,
                 0
            );
            name_box_r.localPosition = temp_nametag_localpos;

            // set anchored position
            float scale_x = this.transform.localScale.x; // 
            // myAnchorPos is a corner; the bias moves the centre half the scaled size away from
            // it. The default treats it as the upper-left corner, so the bubble extends right and
            // down; the other modes flip the x sign, the y sign, or both. Both axes use the x
            // scale.
            Vector3 anchor_pos = myAnchorPos;
            Vector3 bias = new Vector3(my_total_width*scale_x*0.5f, -my_total_height*0.5f*scale_x);
            if(myAnchorMode == BubbleAnchorMode.RefAnchorAtUpperRight){
                bias = new Vector3(my_total_width*scale_x*-0.5f, -my_total_height*0.5f*scale_x);
            } else if(myAnchorMode == BubbleAnchorMode.RefAnchorLowerLeft){
                bias = new Vector3(my_total_width*scale_x*0.5f, my_total_height*0.5f*scale_x);
            } else if(myAnchorMode == BubbleAnchorMode.RefAnchorLowerRight){
                bias = new Vector3(my_total_width*scale_x*-0.5f, my_total_height*0.5f*scale_x);
            }
            // this position is the anchored position(root position), which is different with the \scene-anchored position
            transform.position = anchor_pos + bias;

            // make it fit
            bool _too_left = false;
            // If the left edge is off the left of the screen the bubble is shifted right so that
            // edge sits 10 pixels in; otherwise, if the right edge passes Screen.width, it is
            // shifted left to sit 10 pixels inside. Only one side is corrected and the vertical
            // position is not checked.
            UnityEngine.Vector2 left_end = transform.position - my_total_width * scale_x * 0.5f * Vector3.right;
            Vector2 left_end_screen_pos = Camera.main.WorldToScreenPoint(left_end);
            if(left_end_screen_pos.x < 0){
                _too_left = true;
                Vector2 sc_10px_from_origin = Vector2.right * 10f; // 10 pixels right-ward to the origin
                Vector2 world_pos_of_right_ward_10px = Camera.main.ScreenToWorldPoint(sc_10px_from_origin);
                float overflow = world_pos_of_right_ward_10px.x - left_end.x;
                transform.position += Vector3.right * overflow;
            }

            if(!_too_left){
                Vector2 right_end = transform.position + my_total_width * scale_x * 0.5f * Vector3.right; // transform.position is already the outer-most pos
                Vector2 right_end_screen_pos = Camera.main.WorldToScreenPoint(right_end);
                if(right_end_screen_pos.x > Screen.width){
                    Vector2 sc_10px_to_right_end = Vector2.right * (Screen.width - 10);
                    Vector2 world_pos_of_10px_to_right_end = Camera.main.ScreenToWorldPoint(sc_10px_to_right_end);
                    float overflow = world_pos_of_10px_to_right_end.x - right_end.x;
                    transform.position += Vector3.right * overflow;
                }
            }

        } // end of UpdateBubbleData
        
        /// <summary>
        /// Only the hidden text receives the content; the visible text starts empty and is filled
        /// by the typing steps.
        /// </summary>
        public void SetDialogContent(string content){
            bubbleTextHidden.text = content;
            bubbleTextForDisplay.text = "";
        }

        /// <summary>
        /// Characters below 256 count as half the font size, rounded down, and all others as a full
        /// font size. Example: at size 48, two ASCII letters plus two wide characters give
        /// 24+24+48+48 = 144.
        /// </summary>
        private float CalculateContentWidthInDisplay(Text content){
            int total_wid = 0;
            foreach(var c in content.text.ToCharArray()){
                // estimated char width
                if(c < 256){
                    total_wid += Mathf.FloorToInt(0.5f*content.fontSize);
                } else {
                    total_wid += content.fontSize;
                }
                
            }
            return total_wid;
        }

        public bool CheckIfHasTheSameSpeakerID(int speaker_id){
            if(this.speakerID == speaker_id){ return true; }
            return false;
        }

        /// <summary>
        /// Invoke finds FadeOut by its name string, so renaming FadeOut would break this delayed
        /// fade-out without a compile error.
        /// </summary>
        public void ActivateSelfDestroyWithPredefinedDelay(){
            this.Invoke("FadeOut", lifeTime); // Invoke <a href="https://docs.unity3d.com/ScriptReference/MonoBehaviour.Invoke.html"></a>
        }

        public void ActivateImmediateSelfDestroy(){
            FadeOut(); // this thing cannot kill itself unless it's active.
        }

        void OnDestroy(){
        }

        /// <summary>
        /// Only switches the phase; the colours fade over later frames, and typing stops because
        /// Update does not type during FadingOut.
        /// </summary>
        private void FadeOut(){
            phase = BubbleBoxPhase.FadingOut;
        }

    } // end of class
}// end of namespace
