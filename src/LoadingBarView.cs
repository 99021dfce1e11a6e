/*
 * Runs one shared loading bar for the UI. The static instance is either made from a prefab under
 * the UI manager's transform or taken from the first object to wake. Nested Show and Hide calls
 * are counted, so the bar stays up until each Show has a matching Hide. The first Show anchors the
 * bar and activates it, and the last Hide deactivates it. If an animation state change arrives
 * while the count is zero, the object destroys itself, and OnDestroy clears the instance so that
 * CreateBar builds a new one.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingBarView : MonoBehaviour, IUIAnimatorCallback
{
    private const string ShowTrigger = "Show_fadein";
    private const string HideTrigger = "Hide_fadeout";

    [SerializeField] protected Image[] m_Indicators;
    [Range(0.0F, 1.0F)]
    [SerializeField]
    private float m_MinAlpha = 0.0F;
    [SerializeField] [Range(0.0F, 1.0F)] private float m_NormalizedHeight = 1.0F;
    [Range(0.0F, 1.0F)]
    [SerializeField]
    private float m_MaxAlpha = 1.0F;
    [SerializeField]
    private float m_Speed = 1.0F;

    [SerializeField]
    private Animator m_Animator = null;
    
    [SerializeField]
    private BarAlignment m_Alignment;

    private int m_shownCnt = 0;

    public bool IsShown
    {
        get { return m_shownCnt > 0; }
    }

    protected int ShownCount
    {
        get { return m_shownCnt; }
        // Stores the value while the count is non-negative and otherwise resets it to zero; Hide
        // only decrements above zero, so the count stays at zero or more.
        set { m_shownCnt = (m_shownCnt >= 0 ? value : 0); }
    }

    private int m_CurrentIndex = 0;

    public static void CreateBar(GameObject prefab, BarAlignment align, bool show, float speed = 1.0F)
    {
        if (_instance == null)
        {
            GameObject obj = Instantiate(prefab);
            obj.transform.SetParent(UIViewManager.Instance.transform);
            obj.transform.SetAsLastSibling();
            obj.transform.localScale = Vector3.one;
            _instance = obj.GetComponent<LoadingBarView>();
        }
        // An existing instance is reused as is, so the new alignment only takes effect at the next
        // first Show, which is when SetupPosition runs.
        _instance.m_Speed = speed;
        _instance.m_Alignment = align;
        if (show)
        {
            _instance.Show();
        }
    }

    public void SetAlignment(BarAlignment alignment)
    {
        m_Alignment = alignment;
    }

    public static LoadingBarView Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        // Makes the indicators start fully transparent.
        foreach (var indicator in m_Indicators)
        {
            var col = indicator.color;
            col.a = 0.0F;
            indicator.color = col;
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        _instance = null;
    }

    private void SetupPosition()
    {
        RectTransform rt = transform as RectTransform;
        Vector2 min = Vector2.zero;
        Vector2 max = Vector2.one;
        switch (m_Alignment)
        {
            case BarAlignment.Top:
                // With Top and a height of 0.25, the anchors span y from 0.75 to 1; any other
                // alignment fills the parent.
                min.y = 1.0F - m_NormalizedHeight;
                max.y = 1.0F;
                break;
            case BarAlignment.Bottom:
                min.y = 0.0F;
                max.y = m_NormalizedHeight;
                break;
            default:
                break;
        }
        rt.anchorMin = min;
        rt.anchorMax = max;
        rt.anchoredPosition = Vector2.zero;
    }

    public virtual void Show()
    {
        // Show, Show, Hide leaves the count at 1 and the bar active, and the second Hide
        // deactivates it.
        if (IsShown)
        {
            ShownCount++;
            return;
        }
        ShownCount++;
        m_CurrentIndex = 0;
        SetupPosition();
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        if (!IsShown)
            return;
        ShownCount--;
        if (IsShown)
            return;
        gameObject.SetActive(false);
    }

    public virtual void OnAnimationStateChanged(AnimatorStateInfo newState)
    {
        // The bar is destroyed only when no Show is still outstanding.
        if (!IsShown)
            Destroy(gameObject);
    }

    private static LoadingBarView _instance = null;
}
