/*
 * Turns a tap on the first touch into a call on the world object under it. While CanTouchObjects
 * is on, Update checks touch 0 for Began each frame. TouchBeginHandler casts a 2D ray, stops on
 * blockers or UI, and then dispatches by collider tag. Decoration mode changes the ray, layer mask
 * and accepted tag so that only movable objects respond.
 */
using UnityEngine;
using TouchRelated;

namespace TouchRelated
{
    public class TouchManager : MonoBehaviour
    {

        [SerializeField] private LayerMask defaultInteractableLayer;
        [SerializeField] private LayerMask movObjLayer;

        public bool CanTouchObjects { get; private set; } = true; // to-be-deprecated

        public bool CanOnlyInteractWithMovableObjects { get; set; } // to-be-deprecated

        // Update is called once per frame
        private void Update()
        {
            if (CanTouchObjects && (Input.touchCount > 0))
            {
                if (Input.GetTouch(0).phase== TouchPhase.Began)
                {
                    TouchBeginHandler(0);
                }
            }
        }
        

        private bool TouchBeginHandler(int touch_idx)
        {
            bool has_hit = false;


            RaycastHit2D hit;

            // Translate Input Screen Position to Raycast Position
            Vector2 touch_pos = Input.GetTouch(touch_idx).position;

            // Point 50 units in front of the camera; in decoration mode the ray starts there and
            // points along -z.
            Vector3 touch_world_pos = Camera.main.ScreenToWorldPoint(new Vector3(touch_pos.x, touch_pos.y, 50f));

            // Create a ray on touch x and y positions
            Ray ray;
            // From camera
            if (CanOnlyInteractWithMovableObjects)
            {
                ray = new Ray(touch_world_pos, Vector3.back);
            }
            else
            {
                ray = Camera.main.ScreenPointToRay(touch_pos);
            }

            // Decoration mode tests only movObjLayer, otherwise defaultInteractableLayer, up to
            // 100 units along the ray.
            LayerMask layer_to_check = CanOnlyInteractWithMovableObjects ? movObjLayer : defaultInteractableLayer;
            // Hit detection based on ray's position and XY direction
            hit = Physics2D.GetRayIntersection(ray, 100f, layer_to_check);

            if (hit.collider != null)
            {
                if(hit.collider.tag== "TouchSysBlocker")
                {
                    //Object that is tagged by TouchSysBlocker does not allow other objects to interact.
                    return false;
                }
                else if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(touch_idx).fingerId))
                {
                    //should return if touch over UI
                    Debug.Log("clicked on UI, ignoring this");
                    return false;
                }

                // Any other hit counts as handled, even when its tag matches no handler below.
                has_hit = true;

                // Decoration mode reacts only to Movable; otherwise Clickable gets OnClick and
                // NPCApproachable gets the touch's screen position.
                if (CanOnlyInteractWithMovableObjects)
                {
                    if (hit.collider.tag == "Movable")
                    {
                        hit.collider.GetComponent<MovableObjInterface>().Click();
                    }
                }
                else
                {
                    if (hit.collider.tag == "Clickable")
                    {
                        hit.collider.GetComponent<ClickableInterface>().OnClick();
                    }
                    else if (hit.collider.tag == "NPCApproachable")
                    {
                        hit.collider.GetComponent<NPCApproachableInterface>().OnApproachingNPC(Input.GetTouch(touch_idx).position);
                    }
                }
            }

            return has_hit;
        }

        private void TouchStationaryHandler(int touch_idx)
        {

        }

        private void TouchMoveHandler(int touch_idx)
        {

        }

        /// <summary>
        /// Read on every tap to choose the ray, layer and tags.
        /// </summary>
        public void SetEnableDecorationMode(bool is_enable)
        {
            CanOnlyInteractWithMovableObjects = is_enable;
        }

        /// <summary>
        /// When off, Update ignores touches entirely.
        /// </summary>
        public void SetEnableTouchDetection(bool is_enable)
        {
            CanTouchObjects = is_enable;
        }
    }
}
