// Stand-in for Unity UI's event system (UnityEngine.EventSystems): the click handler interface and the UI base behaviour.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public class PointerEventData { }

	/// <summary>Base of the UI components; their object's transform is a RectTransform.</summary>
	public abstract class UIBehaviour : MonoBehaviour { }
}
