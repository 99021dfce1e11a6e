using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button with a caption; a promoted caption (a countdown) is shown with its mark.
/// </summary>
[RequireComponent(typeof(Button))]
public class PPButton : MonoBehaviour
{
    [SerializeField] private Text m_Caption;
    [SerializeField] private GameObject m_PromotedMark;

    public bool Interactable
    {
        get { return GetComponent<Button>().interactable; }
        set { GetComponent<Button>().interactable = value; }
    }

    public void SetCaption(string caption, bool promoted)
    {
        m_Caption.text = caption;
        m_PromotedMark.SetActive(promoted);
    }
}
