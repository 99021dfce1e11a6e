// Stand-in for DOTween's DOTweenAnimation component: a tween set up on the object, played by id.
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
	public class DOTweenAnimation : MonoBehaviour
	{
		public enum AnimationType { LocalMove, Scale }

		public string id = "";
		public AnimationType animationType;
		public Vector3 endValueV3;
		public float duration = 1;
		public int loops = 1;
		public bool autoPlay = true;
		public UnityEvent onComplete = new UnityEvent();

		[System.NonSerialized] Tween m_Tween;

		/// <summary>Made on first use, paused, so that it reads the fields as the scene or prefab set them.</summary>
		Tween Tween
		{
			get
			{
				if (m_Tween != null) return m_Tween;
				m_Tween = animationType == AnimationType.Scale ? transform.DOScale(endValueV3, duration) : transform.DOLocalMove(endValueV3, duration);
				m_Tween.SetLoops(loops).OnComplete(onComplete.Invoke);
				m_Tween.autoKill = m_Tween.playing = false;
				return m_Tween;
			}
		}

		void Start()
		{
			if (autoPlay) Tween.Play();
		}

		/// <summary>Plays (from the start when finished) each tween of this object with that id.</summary>
		public void DOPlayById(string id)
		{
			foreach (DOTweenAnimation a in GetComponents<DOTweenAnimation>())
				if (a.id == id) a.Tween.Play();
		}

		public void DOPause()
		{
			foreach (DOTweenAnimation a in GetComponents<DOTweenAnimation>()) a.Tween.playing = false;
		}

		public void DORewind()
		{
			foreach (DOTweenAnimation a in GetComponents<DOTweenAnimation>()) a.Tween.Rewind();
		}
	}
}
