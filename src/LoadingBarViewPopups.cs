using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIViewManager's loading bar, which also shows the percents of a levels download.
/// </summary>
public class LoadingBarViewPopups : LoadingBarView
{
    [SerializeField] private Text m_PercentsLabel;

    public static LoadingBarViewPopups InstancePopup { get; private set; }

    private void OnEnable()
    {
        InstancePopup = this;
    }

    public void ShowLoadingPercents(int percents)
    {
        m_PercentsLabel.gameObject.SetActive(true);
        m_PercentsLabel.text = percents + "%";
    }

    public void HideLoadingPercents()
    {
        m_PercentsLabel.gameObject.SetActive(false);
    }
}
