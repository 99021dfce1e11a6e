/*
 * Moves a line effect, made of a dummy and a main effect root, across the grid with DOTween,
 * keeping every target at one z depth. The main effect's move time scales with the line height set
 * through SetHeight. A destroy move ends by shrinking the main effect to zero. Completion
 * callbacks pass through the shared lastAction field, so a newer call replaces any callback still
 * pending.
 */
using DG.Tweening;
using UnityEngine;

public class LineAnimationController : MonoBehaviour
{
    public const int DEPTH = -2;
    public const float EPS = 0.0001f;
    public const float SCALE_MULTIPLIER = 35.0f;

    [SerializeField]
    private GameObject mainEffectRoot;
    [SerializeField]
    private GameObject mainEffect;
    [SerializeField]
    private GameObject lineEffectDummy;

    [SerializeField]
    private float movementDuration;

    private float height;

    public delegate void AfterMoveAction();
    private AfterMoveAction lastAction;

    private float depth;

    void Awake()
    {
        depth = DEPTH;
    }

    public void SetLineEffectStartPos(Vector3 pos)
    {
        pos.z = depth;
        this.gameObject.transform.localPosition = pos;
        // The scale is the grid's tile scale times 35, so the effect size follows the tile size.
        this.gameObject.transform.localScale = GameGrid.Instance.GetTilesScale() * SCALE_MULTIPLIER;
    }

    public void OverrideDepth(float newDepth)
    {
        this.depth = newDepth;
    }

    public void MoveEffectDummy(Vector3 pos, AfterMoveAction action = null)
    {
        // Only z is forced; x and y come from the caller.
        pos.z = depth;
        lineEffectDummy.transform.DOLocalMove(pos, movementDuration)
            .OnComplete(() =>
            {
                if (action != null)
                    action();
            });
    }

    public void ReturnEffect(Vector3 startPos, bool isForDestroy, bool isInstantly = true, AfterMoveAction action = null)
    {
        lastAction = action;
        startPos.z = depth;

        // The instant path snaps both objects and fires the callback at once. The tweened path
        // moves the dummy and, unless destroying, also moves the main effect, which then fires the
        // callback.
        if (isInstantly)
        {
            lineEffectDummy.transform.localPosition = startPos;
            mainEffectRoot.transform.localPosition = startPos;
            if (lastAction != null)
            {
                lastAction();
                lastAction = null;
            }
        }
        else
        {
            MoveEffectDummy(startPos);
            if (!isForDestroy)
                MoveMainEffect(startPos, false, lastAction);
        }
    }

    public void SetHeight(int h)
    {
        height = h;
    }

    public void MoveMainEffect(Vector3 pos, bool isForDestroy, AfterMoveAction action = null)
    {
        lastAction = action;
        // A height of zero or less skips both the move and the callback.
        if (height <= 0)
            return;
        pos.z = depth;

        // The duration is per row: with movementDuration 0.2 and height 3, the move takes 0.6
        // seconds.
        mainEffectRoot.transform.DOLocalMove(pos, movementDuration * height)
            .OnComplete(() =>
            {
                if (!isForDestroy)
                {
                    if (lastAction != null)
                    {
                        lastAction();
                        lastAction = null;
                    }
                }
                else
                {
                    Vector3 scale = Vector3.zero;
                    scale.z = depth;
                    mainEffect.transform.DOScale(scale, movementDuration)
                        .OnComplete(() =>
                        {
                            if (lastAction != null)
                            {
                                lastAction();
                                lastAction = null;
                            }
                        });
                }
            });
    }
}
