/*
 * Shows a confirmation popup whose settings are read from UIViewManager on preview: the confirm
 * and cancel callbacks, whether confirming closes it, an optional icon, the message and the
 * cancel-button visibility. Several of those manager fields are reset after reading, so each
 * opening must set them again first. Confirm runs its callback once, while cancel clears the
 * manager's LastConfirm, re-enables game moves, runs its callback and closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class ConfirmPopupView : BasePopupView
{
    [SerializeField]
    private Text m_MessageLabel;
    [SerializeField]
    private Button m_CancelButton;
    [SerializeField]
    private Image icon;

    public override ScreenType Type
    {
        get
        {
            return ScreenType.Confirm;
        }
    }

    public delegate void ConfirmActionMethod();
    public ConfirmActionMethod ConfirmAction { get; set; }
    public ConfirmActionMethod CancelAction { get; set; }
    public bool IsShouldBeClosed { get; set; }

    public void DoConfirm()
    {
        SFX.ClickMenu();
        // Close is called before ConfirmAction runs when the flag is set.
        if (IsShouldBeClosed)
        {
            Close();
        }

        if (ConfirmAction != null)
        {
            ConfirmAction();
            // Cleared so a second press does nothing; cancelling is also disabled once confirmed.
            ConfirmAction = null;
            m_CancelButton.interactable = false;
        }
    }

    public void DoCancel()
    {
        SFX.ClickMenu();
        UIViewManager.Instance.LastConfirm = null;
        InputManager.Instance.EnableGameMoves();

        if (CancelAction != null)
        {
            CancelAction();
            CancelAction = null;
        }

        Close();
    }

    protected override void PreviewSetup()
    {
        base.PreviewSetup();

        SFX.NewObject();
        // Registered as the manager's LastConfirm, which DoCancel clears again.
        UIViewManager.Instance.LastConfirm = this;
        ConfirmAction = UIViewManager.Instance.ConfirmAction;
        CancelAction = UIViewManager.Instance.CancelAction;
        IsShouldBeClosed = UIViewManager.Instance.IsConfirmPopupShouldBeClosed;
        // Resets the flag to true, so the next popup closes on confirm unless told otherwise.
        UIViewManager.Instance.IsConfirmPopupShouldBeClosed = true;

        if (UIViewManager.Instance.ConfirmIcon != null)
        {
            icon.sprite = UIViewManager.Instance.ConfirmIcon;
            // The icon is used once; the next popup hides it unless a new one is set.
            UIViewManager.Instance.ConfirmIcon = null;
            if (!icon.gameObject.activeInHierarchy) {
                icon.gameObject.SetActive(true);
            }
        } else if (icon.gameObject.activeInHierarchy) {
            icon.gameObject.SetActive(false);
        }
      
        m_CancelButton.gameObject.SetActive(!UIViewManager.Instance.IsConfirmPopupWithSingleButton);
        // A null or empty message leaves the label's current text.
        if (!String.IsNullOrEmpty(UIViewManager.Instance.ConfirmMessage))
        {
            m_MessageLabel.text = UIViewManager.Instance.ConfirmMessage;
        }
        // Resets the manager's message to the localized default for the next popup.
        UIViewManager.Instance.ConfirmMessage = Loc.Get("CONFIRM_MESSAGE");

        // HideCancel overrides the single-button setting for this showing only.
        if (UIViewManager.Instance.HideCancel)
        {
            UIViewManager.Instance.HideCancel = false;
            m_CancelButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Treated as a cancel, so CancelAction runs and game moves are re-enabled.
    /// </summary>
    public override void SafeClose()
    {
        DoCancel();
    }
}
