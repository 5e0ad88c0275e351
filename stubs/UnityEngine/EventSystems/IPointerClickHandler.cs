// Stand-in for UnityEngine.EventSystems' click handler and event data: the player's `click` command
// calls OnPointerClick on the components of the object clicked.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
    }
}
