/*
 * Turns the hour and minute hands of an analog clock every frame, using the current system time
 * read through GameTimer. When a parent display is assigned, facing comes from the sign of its x
 * scale; otherwise it comes from the serialized default. This object's x scale is then set to ±1
 * to match. Both hands use the same piecewise angle remap: each 90-degree quarter of the real dial
 * is squeezed or stretched so the quarters cover 60, 120, 60 and 120 degrees, and facing left
 * swaps the order of long and short quarters.
 */
using UnityEngine;

namespace CustomDecorationRelated
{
    public class ClockTimeDisplayCtrl : MonoBehaviour
    {
        [SerializeField]
        private bool isDefaultFacingRght = true;


        [SerializeField]
        private GameObject MinuteObj, HourObj;

        //to align with this trans if assigned
        [SerializeField]
        private Transform myParentDisplayCtrl;




        // Update is called once per frame
        void Update()
        {
            UpdateClockDisplay();
        }

        private void UpdateClockDisplay()
        {

            bool isFacingRight = isDefaultFacingRght;

            // When assigned, the parent overrides the serialized default every frame; a negative x
            // scale means mirrored, and zero counts as facing right.
            if(myParentDisplayCtrl != null)
            {
                if (myParentDisplayCtrl.localScale.x <0)
                {
                    isFacingRight =false ;
                }
                else
                {
                    isFacingRight = true ;
                }
            }

            // The scale is set to exactly ±1 on x and 1 on y, which replaces any other scale given
            // to this object.
            float scaleX = isFacingRight ? 1: -1;

            this.transform.localScale = new Vector3(scaleX,1,1);


            int curHour = GameTimer.Instance.SystemTimeNow.Hour;
            int curMinute = GameTimer.Instance.SystemTimeNow.Minute;


            DisplayHour(curHour, curMinute, isFacingRight);
            DisplayMinute(curMinute, isFacingRight
                );
        }

        /// <summary>
        /// Negative z turns a hand clockwise in a standard 2D view. The hour base is 30 degrees per
        /// hour plus the minute fraction, so 4:30 gives -135. Facing right, that falls in the
        /// second quarter: -135 * 1.3333 + 60 ≈ -120. Each branch's scale and offset make
        /// neighbouring quarters meet without a jump; facing right, 3:00 lands on -60 from either
        /// side.
        /// </summary>
        void DisplayHour(int cur_hour, int cur_minute,bool is_facing_right)
        {
            int hourOnDial = cur_hour % 12;

            float zValue = -30f *hourOnDial + -30f * (cur_minute /60f);

            if(is_facing_right)
            {
                if(hourOnDial < 3)
                {
                    zValue *= 0.6667f;
                }
                else
                {
                    if(hourOnDial < 6)
                    {
                        zValue *= 1.3333f;
                        zValue += 60;
                    }
                    else if(hourOnDial < 9)
                    {
                        zValue *= 0.6667f;
                        zValue -= 60;
                    }
                    else
                    {
                        zValue *= 1.3333f;
                        zValue += 120;
                    }
                }
                
            }
            else
            {
                if(hourOnDial < 3)
                {
                    zValue *= 1.3333f;
                }
                else
                {
                    if(hourOnDial < 6)
                    {
                        zValue *= 0.6667f;
                        zValue -= 60f;
                    }
                    else if(hourOnDial<9)
                    {
                        zValue *= 1.3333f;
                        zValue += 60f;
                    }
                    else
                    {
                        zValue *= 0.6667f;
                        zValue -= 120;
                    }
                }

            }

            // eulerAngles is world rotation, so the hand's angle is absolute regardless of how its
            // parents are rotated.
            HourObj.transform.eulerAngles = new Vector3(0, 0, zValue);
        }

        /// <summary>
        /// Uses the hour hand's quarter remap at 6 degrees per minute, but with inclusive
        /// boundaries. Minute 15 stays in the first quarter (-90 * 0.6667 = -60), and minute 16
        /// moves to the second (-96 * 1.3333 + 60 = -68). Minute 59 facing right ends near -352.
        /// </summary>
        void DisplayMinute(int cur_minute,bool is_facing_right)
        {
            //0 to -360
            float zValue = -6f * cur_minute;

            if(is_facing_right)
            {
                if (cur_minute <= 15)
                {
                    zValue *= 0.6667f;
                }
                else
                {
                    if (cur_minute <= 30)
                    {
                        zValue *= 1.3333f;
                        zValue += 60;
                    }
                    else if (cur_minute <= 45)
                    {
                        zValue *= 0.6667f;
                        zValue -= 60;
                    }
                    else
                    {
                        zValue *= 1.3333f;
                        zValue += 120;
                    }
                }
            }
            else
            {
                if (cur_minute <= 15)
                {
                    zValue *= 1.3333f;
                }
                else
                {
                    if (cur_minute <= 30)
                    {
                        zValue *= 0.6667f;
                        zValue -= 60f;
                    }
                    else if (cur_minute <= 45)
                    {
                        zValue *= 1.3333f;
                        zValue += 60f;
                    }
                    else
                    {
                        zValue *= 0.6667f;
                        zValue -= 120;
                    }
                }

            }

            MinuteObj.transform.eulerAngles = new Vector3(0, 0, zValue);

        }

    }
}
