/*
 * Undo booster that needs no target object and is enabled only while the game timer reports an
 * undoable turn. Preparation checks that flag and plays the undo sound. DoEventImpl then runs a
 * coroutine on GlobalActions that disables input and waits frame by frame until the clouds are
 * fully shown. Behind the clouds it restores the last turn and then hides them.
 */
using System.Collections;
using UnityEngine;

public class UndoBooster : Booster
{
    public UndoBooster()
    {
        IsActiveObjectNeeded = false;
        Type = EBoosterType.Undo;
    }

    #region implemented abstract members of Booster

    protected override void DoEventImpl()
    {
        GlobalActions.Instance.StartCoroutine(DoEventCoroutine());
    }

    protected override bool Preparation()
    {
        bool res = GameManager.Instance.gTimer.CanUndoTurn;

        if (res) 
        {
            SFX.UseUndo();
        }

        return res;
    }

    IEnumerator DoEventCoroutine()
    {
        // The flag is checked again because the coroutine starts later. If undo is no longer
        // allowed, it stops before touching input or the clouds.
        if (!GameManager.Instance.gTimer.CanUndoTurn)
        {
            yield break;
        }

        InputManager.Instance.DisableInput();

        GameManager.Instance.ShowClouds();
        while (!GameManager.Instance.IsCloudsShown)
        {
            yield return GlobalActions._waitForEndOfFrame;
        }

        // The turn is restored only after the clouds cover the board.
        GameManager.Instance.RestoreLastTurn();
        GameManager.Instance.HideClouds();
    }

    public override bool IsEnabled()
    {
        if (GameManager.Instance == null)
        {
            return false;
        }

        return GameManager.Instance.gTimer.CanUndoTurn;
    }

    #endregion
}
