// Stand-in for UnityEngine.EventSystems: the event system (a touch is over a UI object when the host's finger is on
// a button, or the touch lies on an active graphic that is a raycast target) and the pointer handler interfaces.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem fallback;
        public static EventSystem current
        {
            get
            {
                if (fallback == null) fallback = new GameObject("EventSystem").AddComponent<EventSystem>();
                return fallback;
            }
        }
        /// <summary>Set by the host while a finger is on a UI button (buttons are not laid out here).</summary>
        public static bool pointerOverUI;
        public bool IsPointerOverGameObject() => pointerOverUI;

        /// <summary>As Unity's raycast of the UI for the touch with this finger: over an active graphic that takes rays.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            if (pointerOverUI) return true;
            for (int i = 0; i < Input.touchCount; i++)
                if (Input.GetTouch(i).fingerId == pointerId)
                {
                    Vector2 at = Input.GetTouch(i).position;
                    return Object.FindObjectsOfType<UI.Graphic>().Any(g => g.IsRaycastTargetAt(at));
                }
            return false;
        }
    }

    public class BaseEventData { }
    public class PointerEventData : BaseEventData { }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
}
