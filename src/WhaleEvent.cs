/*
 * Fish-style event that may, after a move completes, fire a fountain up the whale's column. It
 * needs the whale on row Map.height - 1, the game running and a passing roll. The fountain shows
 * the mask, runs a line effect row by row down to -1 and shifts occupied rows sideways at random.
 * DoEventImpl arms isFountainShouldBegin and the move-completion callback consumes it, so at most
 * one roll happens per event step. Input is disabled for the fountain and re-enabled when the walk
 * reaches -1.
 */
using System.Collections.Generic;
using UnityEngine;


public class WhaleEvent: FishEvent
{
    private const int INITIAL_COUNTDOWN			= 1;
    private const int FOUNTAIN_DEPTH            = 20;
    private const int FOUNTAIN_CHANCE_MAX       = 100;
    protected bool isFountainShouldBegin;

    protected GameObject effect;
    protected Vector3    effectStartPos         = Vector3.zero;


    public WhaleEvent(GameObject prefab, GameObject effectPrefab, List< ActionWithGridEvent > actions, GameGrid grid, GameMap map, int enemyIndex)
        : base(prefab, actions, grid, map, enemyIndex)
    {
        effectStartPos.y = -1.5f; //hack!

        // The fountain effect is created once, hidden, at FOUNTAIN_DEPTH, and reused for every
        // fountain.
        effect = GameObject.Instantiate(effectPrefab, Grid.GetTilesParent());
        effect.GetComponent<LineAnimationController>().OverrideDepth(FOUNTAIN_DEPTH);

        effect.SetActive(false);
        isFountainShouldBegin = false;
    }

    protected override void DoEventImpl()
    {
        base.DoEventImpl();
        isFountainShouldBegin = true;
    }
    
    protected override void OnMoveCompletedCallback()
    {
        base.OnMoveCompletedCallback();

        if(!isFountainShouldBegin)
            return;
        // The flag is cleared before the state and row checks, so a failed check does not leave
        // the fountain armed.
        isFountainShouldBegin = false;

        if( GameManager.Instance.CurrentState != GameManager.State.RUNNING)
            return;
        
        if( Map.enemies[ enemyIndex ].Y == ( Map.height - 1 ) )
        {
            // Next(100) yields 0 to 99, so values 0 to 30 pass: 31 chances in 100.
            int chance = generator.Next( FOUNTAIN_CHANCE_MAX );
            if( chance <= 30 )
            {
                GO.GetComponent< WhaleMaskController >().IsMaskActive = true;
                
                DoFountain();
            }
        }
    }

    private void DoFountain()
    {
        InputManager.Instance.DisableInput();
        SFX.WhaleFountain();

        LineAnimationController lac = effect.GetComponent< LineAnimationController >();
        lac.ReturnEffect( effectStartPos, false, true );

        Vector3 pos = Grid.GetTilesPosition( Map.enemies[ enemyIndex ].X, Map.enemies[ enemyIndex ].Y );
        lac.SetLineEffectStartPos( pos );

        effect.SetActive( true );

        Vector3 endPos = Grid.GetTilesPosition( Map.enemies[ enemyIndex ].X, Map.enemies[ enemyIndex ].Y );
        endPos.x  = 0;
        endPos.y -= lac.transform.position.y;
        
        endPos.y -= Grid.CellSizeUnits;
        lac.SetHeight( Map.height );
        lac.MoveMainEffect( endPos, false );
        // The walk starts at the whale's own row, which the check above fixes at Map.height - 1,
        // so every row down to 0 is visited.
        DoIteration( lac, Map.enemies[ enemyIndex ].Y );
    }

    private void DoIteration( LineAnimationController lac, int i )
    {
        // Input is re-enabled as soon as -1 is reached, while the effect and mask are hidden only
        // in the return callback.
        bool isFinished = i == -1;
        if( isFinished )
        {
            lac.ReturnEffect( effectStartPos, false, false, ()=>
            {
                effect.SetActive( false );
                GO.GetComponent< WhaleMaskController >().IsMaskActive = false;
            });

            isFountainShouldBegin = false;
            InputManager.Instance.EnableInput();
        }
        else
        {
            int revI = Map.height - i - 1;
            GlobalActions.Instance.InvokeWithDelay( () =>
            {
                int dir = ( generator.Next( 0, 2 ) == 0 ) ? -1 : 1;

                // The whale's own row is never shifted; the random direction has already been
                // drawn by then.
                if( i == Map.enemies[ enemyIndex ].Y )
                    return;

                // Tiles use the reversed row revI and enemies the map row i, so both tests look at
                // the same row.
                if( !Grid.IsTileEmpty( Map.enemies[ enemyIndex ].X, revI )
                    || Grid.IsTileHasEnemy( Map.enemies[ enemyIndex ].X, i ) )
                {
                    Grid.shiftHorizontal( revI, dir );
                    GameManager.Instance.gTimer.ShiftHorizontalEvents( i, dir );
                }
            }, GlobalActions._waitForEndOfFrame  );

            Vector3 endPos = Grid.GetTilesPosition( Map.enemies[ enemyIndex ].X, revI );
            endPos.x  = 0;
            endPos.y -= lac.transform.position.y;

            lac.MoveEffectDummy( endPos, () => DoIteration( lac, i - 1 ) );
        }
    }
}
