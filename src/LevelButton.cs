/*
 * Shows one level's button and hides its content when it scrolls out of view. setPassed colours
 * the frame and, if enabled, shows a checkmark, and setNumber writes the label; Update compares
 * world height with a fixed band each frame.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour
{
	public int 		levelId;
    public bool     showCheckmark;
    public Color    passedColor;
    public Color    notPassedColor;
    public UISprite sprFrame;
    public UISprite sprCheckmark;
    public UILabel  lblNumber;
	
	private UIRoot      uiRoot;
	private float       uiRootHeight;
	private float       uiRootHeightHalf;
	private UIWidget    thisWidget;
	private Transform   cachedTransform;
	
	/// <summary>
	/// Caches the widget and transform that Update reads every frame, so this must run before the
	/// first Update.
	/// </summary>
	private void Awake()
    {
		thisWidget      = GetComponent(typeof(UIWidget)) as UIWidget;
		cachedTransform = transform;
	}

    public void setPassed(bool passed)
    {
        // The checkmark is only touched when showCheckmark is set; otherwise it keeps whatever
        // state it already has.
        if (showCheckmark == true)
        {
            if (passed == true)
            {
                sprCheckmark.gameObject.SetActive(true);
            }
            else
            {
                sprCheckmark.gameObject.SetActive(false);
            }
        }

        if (passed == true)
        {
            sprFrame.color = passedColor;
        }
        else
        {
            sprFrame.color = notPassedColor;
        }
    }

    void Update()
    {
        Vector3 pos = cachedTransform.position;
		
		// Anything with a world y outside -1 to 1 counts as off-screen.
		if(pos.y < -1f || pos.y > 1f)
		{
			// The first child's active state records whether content is currently shown, so
			// children are toggled once per crossing and not every frame; this needs at least one
			// child, or GetChild throws.
			if(cachedTransform.GetChild(0).gameObject.activeSelf)
			{
				thisWidget.enabled = false;
				foreach(Transform tr in transform)
				{
					tr.gameObject.SetActive(false);
				}
			}
		}
        else
        {
            if (cachedTransform.GetChild(0).gameObject.activeSelf == false)
            {
                thisWidget.enabled = true;
                foreach (Transform tr in transform)
                {
                    tr.gameObject.SetActive(true);
                }
            }
        }
    }
	
	void xxOnBecameVisible()
    {
		enabled = true;
		gameObject.SetActive(true);
	}
	
	void xxOnBecameInvisible()
    {
		enabled = false;
		gameObject.SetActive(false);
	}
	
	public void setNumber(int num)
    {
        lblNumber.text = string.Format("{0}", num);
    }
	
	public void setUiRoot(UIRoot uiRoot)
    {
		// Keeps the root's manual height and half of it, for example 1280 and 640.
		this.uiRoot       = uiRoot;
		uiRootHeight      = uiRoot.manualHeight;
		uiRootHeightHalf  = uiRootHeight * .5f;
	}
}
