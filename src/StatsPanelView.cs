using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bar of lives, carrots and score that stays on screen across scenes. While a level is played,
/// the life spent on it still shows (ShowExtraLife) until the level is lost or left.
/// </summary>
public class StatsPanelView : MonoBehaviour
{
    private const float kCarrotFlyTime = 0.5f;

    [SerializeField] private Text m_LivesLabel;
    [SerializeField] private Text m_CarrotsLabel;
    [SerializeField] private Text m_ScoreLabel;
    [SerializeField] private GameObject m_FlyingCarrot;

    public static StatsPanelView Instance { get; private set; }

    public static bool ShowExtraLife;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(transform.root);
    }

    private void Start()
    {
        // Keeps the refill and unlimited-lives countdowns running on screen.
        TimerManager.Instance.AddListener(1f, OnTimer);
    }

    private void OnDestroy()
    {
        TimerManager.Instance.RemoveListener(1f, OnTimer);
    }

    private void OnTimer(float delta)
    {
        UpdateLivesInfo();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A tap on the lives opens the detailed lives panel.
    /// </summary>
    public void OnLivesClick()
    {
        SFX.ClickMenu();
        DetailedLifePanelView.Instance.Show();
    }

    public void UpdateAllInfo()
    {
        UpdateLivesInfo();
        UpdateCarrotsInfo();
        UpdateScoreInfo();
    }

    public void UpdateLivesInfo()
    {
        LivesManager lives = GameData.Get().PlayerLives;
        if (lives.IsUserHasUnlimitedLives)
        {
            TimeSpan left = TimeSpan.FromSeconds(lives.TimeUnlimitedLivesLeft);
            m_LivesLabel.text = string.Format(Loc.Get("LIFES_UNLIMITED_TIMER"), (int)left.TotalHours, left.Minutes);
            return;
        }
        int count = lives.LivesCount + lives.BonusLivesCount + (ShowExtraLife ? 1 : 0);
        if (lives.LivesCount < lives.MaxLivesCount)
        {
            TimeSpan refill = TimeSpan.FromSeconds(lives.LifeRefillTimer);
            m_LivesLabel.text = string.Format(Loc.Get("LIFES_CURRENT_COUNT_TIMER"), count, lives.MaxLivesCount, refill.Minutes, refill.Seconds);
        }
        else
        {
            m_LivesLabel.text = string.Format(Loc.Get("LIFES_CURRENT_COUNT"), count);
        }
    }

    public void UpdateCarrotsInfo()
    {
        m_CarrotsLabel.text = ((int)GameData.Get().Carrots).ToString();
    }

    /// <summary>
    /// The score is the sum of the best scores of the levels played so far.
    /// </summary>
    public void UpdateScoreInfo()
    {
        int score = 0;
        for (int levelId = 0; levelId <= GameData.Get().lastUnlockLevelId; levelId++)
        {
            LevelStat stat = GameData.Get().GetLevelStat(levelId);
            score += stat == null ? 0 : stat.BestScore;
        }
        m_ScoreLabel.text = score.ToString();
    }

    /// <summary>
    /// A carrot flies from the given object to the carrots count, which then updates.
    /// </summary>
    public void DoCarrotAnimation(GameObject from)
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(FlyCarrot(from.transform.position));
        }
        else
        {
            UpdateCarrotsInfo();
        }
    }

    private IEnumerator FlyCarrot(Vector3 from)
    {
        m_FlyingCarrot.SetActive(true);
        for (float t = 0f; t < 1f; t += Time.deltaTime / kCarrotFlyTime)
        {
            m_FlyingCarrot.transform.position = Vector3.Lerp(from, m_CarrotsLabel.transform.position, t);
            yield return null;
        }
        m_FlyingCarrot.SetActive(false);
        UpdateCarrotsInfo();
    }
}
