/*
 * Turns a UI button into a booster that is bought with carrots. Awake picks the Booster logic
 * object and its price from the serialized type, and Start waits for the game singletons before
 * subscribing to move and booster events. A click cancels the active booster with a refund, or
 * activates it and charges the price, or opens the shop when carrots run short. The button's
 * interactable state is recomputed after each of these through a hold flag combined with
 * Logic.IsEnabled.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BoosterController : MonoBehaviour 
{

    [SerializeField]
    private Text m_priceTextField;
    [SerializeField]
    private EBoosterType m_boosterType = EBoosterType.Unknown;
    private bool m_isHoldDisabled;

    private void Awake()
    {
        // Each known type gets its own Booster subclass at price 1. Any other type returns here,
        // so Logic stays null, the price text is not set and no click listener is added.
        switch(m_boosterType)
        {
            case EBoosterType.FrostX1:
                Logic = new FrostX1Booster();
                Logic.Price = 1;
                break;
            case EBoosterType.Chameleon:
                Logic = new ChameleonBooster();
                Logic.Price = 1;
                break;
            case EBoosterType.Demolisher:
                Logic = new DemolisherBooster();
                Logic.Price = 1;
                break;
            case EBoosterType.Undo:
                Logic = new UndoBooster();
                Logic.Price = 1;
                break;
            default:
                return;
        }
        if(m_priceTextField == null)
        {
            m_priceTextField = gameObject.GetComponentInChildren<Text>();
        }
        if(m_priceTextField != null && Logic != null)
        {
            m_priceTextField.text = Logic.Price.ToString();
        }
        GetComponentInChildren<Button>().onClick.AddListener(OnBoosterClick);
        m_isHoldDisabled = false;
    }

    private void Start()
    {
        StartCoroutine(InitAtStartCoroutine());
    }
    /// <summary>
    /// Checks once per frame until GameManager, GameGrid and the timer exist, because subscribing
    /// earlier would dereference null singletons.
    /// </summary>
    private IEnumerator InitAtStartCoroutine()
    {
        while (GameManager.Instance == null || GameGrid.Instance == null || GameManager.Instance.gTimer == null)
        {
            yield return GlobalActions._waitForEndOfFrame;
        }
        GameGrid.Instance.OnMoveComplete += ResolveEnabledStatus;
        GameManager.Instance.onBoosterCompletedEvent += ResolveEnabledStatus;
        InputManager.Instance.RegisterBooster(this);
        // After the subscriptions, waits one second before the first enabled-state check.
        yield return GlobalActions._wait1Second;
        ResolveEnabledStatus();
    }

    public void ResolveEnabledStatus()
    {
        ResolveEnabledStatus(false,false);
    }
    /// <summary>
    /// A true swapHoldStatus overwrites the hold flag, which then overrides IsEnabled. For example,
    /// ResolveEnabledStatus(true) keeps the button disabled until ResolveEnabledStatus(false) is
    /// called, because the parameterless overload leaves the flag alone.
    /// </summary>
    public void ResolveEnabledStatus(bool disableAnyway, bool swapHoldStatus = true)
    {
        if(swapHoldStatus)
            m_isHoldDisabled = disableAnyway;
        bool setStatus = m_isHoldDisabled ? false : IsEnabled;
        GetComponent<Button>().interactable = setStatus;
    }



    public bool IsActive
    {
        get
        {
            if (Logic == null)
                return false;
            return GameManager.Instance.ActiveBooster == Logic;
        }
    }

    public Booster Logic
    {
        get;
        set;
    }

    public EBoosterType Type
    {
        get
        {
            return m_boosterType;
        }
    }

    public void OnBoosterClick()
    {
        if ((IsEnabled == false) || (GameManager.Instance.CurrentState != GameManager.State.RUNNING))
            return;

        if(Type == EBoosterType.Demolisher
            && TutorialManager.Instance != null 
            && TutorialManager.Instance.IsStepCompleted(TutorialStep.ActivateBomb) == false)
        {
            TutorialManager.Instance.RegisterStep(TutorialStep.ActivateBomb, false);
        }

        if (Logic == null)
        {
            throw new NotImplementedException("No logic for booster type " + m_boosterType.ToString());
        }


        if (this.IsActive)
        {
            SFX.ClickMenu();
            Logic.Deactivate();

            GameData.Get().ReceiveCarrots(Logic.Price);
            this.ResolveEnabledStatus();
            return;
        }
        else if ((GameData.Get().Carrots - Logic.Price) >= 0d)
        {            
            // Carrots are spent only if activation succeeds. Activate itself refunds and
            // deactivates any other active booster first.
            if (Logic.Activate())
            {
                GameData.Get().SpendCarrots(Logic.Price);
                if(StatsPanelView.Instance != null)
                {
                    StatsPanelView.Instance.DoCarrotAnimation(gameObject);
                }
                this.ResolveEnabledStatus();
            }
        }
        else
        {
            UIViewManager.Instance.ShowScreen(ScreenType.Shop);
        }
            
    }

    public bool IsEnabled
    {
        get
        {
            return Logic.IsEnabled();
        }
    }
    /// <summary>
    /// Removes the registration made in InitAtStartCoroutine.
    /// </summary>
    private void OnDestroy()
    {
        InputManager.Instance.UnRegisterBooster(this);
    }
}
