// Stand-in for UnityEngine.EventSystems (Unity UI): UIBehaviour base and the pointer handler interfaces the player's `click` calls, written from the game's callers.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }
    }

    // The player's `click` passes EventSystem.current (null unless a scene sets one).
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
    }

    // No member is read by the game; the player passes a fresh one to each handler.
    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
