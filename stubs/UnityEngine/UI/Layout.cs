// Stand-in for Unity UI's ScrollRect, layout groups and ILayoutElement (UnityEngine.UI): the scroll view moves its content, the groups keep their values and lay out nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		void CalculateLayoutInputHorizontal();
		void CalculateLayoutInputVertical();
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
		int layoutPriority { get; }
	}

	public class ScrollRect : UIBehaviour
	{
		[SerializeField] float m_VerticalNormalizedPosition;
		/// <summary>The scrolled content, its bottom at this view's bottom when scrolled to 0.</summary>
		public RectTransform content;

		/// <summary>0 is the bottom of the content, 1 its top: the content moves down as it rises.</summary>
		public float verticalNormalizedPosition
		{
			get => m_VerticalNormalizedPosition;
			set
			{
				m_VerticalNormalizedPosition = value;
				if (content == null)
					return;
				float range = Mathf.Max(0f, content.rect.height - ((RectTransform)transform).rect.height);
				content.localPosition = new Vector3(content.localPosition.x, -value * range, content.localPosition.z);
			}
		}
	}

	public abstract class LayoutGroup : UIBehaviour { }

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] protected float m_Spacing;
		public float spacing { get => m_Spacing; set => m_Spacing = value; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
