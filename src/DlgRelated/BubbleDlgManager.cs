using UnityEngine;

namespace DlgRelated{
    /// <summary>
    /// This class works the same with the SingleBubbleBox class.
    /// Invoke the instantiation of dialogue bubble.
    /// </summary>
    public class BubbleDlgManager : MonoBehaviour {
        [SerializeField]
        private SingleBubbleBoxV3 bubbleDlgSample;

        /// <summary>
        /// Holds only the latest bubble. SkipTyping and IsBubbleTyping act on it alone, not on
        /// older children.
        /// </summary>
        private SingleBubbleBoxV3 curBubble = null; // the bubble for display

        /// <summary>
        /// Instantiate a single-bubble with new or given data.
        /// </summary>
        public void InstantiateSingleBubble(SingleBubbleDlgData bubble_data){
            // The copy is fully configured before it is parented and before its own Start runs.
            var new_bubble = Instantiate(bubbleDlgSample); // activeSelf == false by default
            new_bubble.SetAnchorPos(bubble_data.myAnchorPos, bubble_data.myAnchorMode);
            new_bubble.SetSpeakerNameOfTheBubble(bubble_data.speakerName, bubble_data.speakerID);
            new_bubble.SetDialogContent(bubble_data.content);
            new_bubble.PrepareForFadingIn();
            // Parenting is what makes the bubble visible to CheckIfAnyBubbleExists and
            // ClearAllExistingBubbles, which scan direct children only.
            new_bubble.transform.SetParent(this.transform);
            
            // this is a VERY IMPORTANT SEGMENT, WHICH ENSURES THERE IS ONLY ONE BUBBLE DISPLAYED EVERY TIME
            curBubble = new_bubble;

            // some data has to be delayed until Start(), because its a timing when positions of these objects are correctly set.
        }

        /// <summary>
        /// Fimd if there exist an active bubble-dlg at the scene.
        /// This method is called by prompt manager. We cannot prompt anything when displaying a bubble-dlg.
        /// </summary>
        public bool CheckIfAnyBubbleExists(){
            // Any direct child carrying a SingleBubbleBoxV3 counts. Other children are ignored.
            foreach(Transform item in this.transform){
                var bubble_ref = item.GetComponent<SingleBubbleBoxV3>();
                if(bubble_ref != null){
                    return true;
                }
            }
            return false;
        }

        public void SkipTyping(){
            Debug.Log("received. skipping typing. is non-null?" + (curBubble!=null).ToString());
            if(curBubble == null){ return; }

            // immediately skip typing of the display so that the player can see the hinter
            curBubble.SkipTyping();
        }

        public bool IsBubbleTyping{
            get{
                // With no bubble ever created, this reports not typing.
                if(curBubble == null){ return false; }
                return curBubble.IsTyping;
            }
        }

        public void ClearAllExistingBubbles(){
            foreach(Transform item in this.transform){
                var bubble_ref = item.GetComponent<SingleBubbleBoxV3>();
                if(bubble_ref != null){
                    bubble_ref.ActivateImmediateSelfDestroy();
                }
            }
        }
    } // end of class
} // end of namespace
