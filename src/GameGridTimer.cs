/*
 * Runs the turn timer for a list of grid events. DoCountDown advances every pending or cyclic
 * event and records their pre-turn states in LastTurn. RestoreLastTurn later writes those states
 * back, matching events by Id. Other methods work on the same list: they lock or unlock event
 * objects by action type, shift the events on a row, and move events to a free tile at start,
 * destroying any that find none. FreezeTimer turns countdowns into no-ops and leaves the previous
 * undo journal intact.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameGridTimer {
    private const int MAX_RANDOM_ATTEMPTS = 100;
    private List<GridEvent> eventsList;
    private bool isFrozen;
    
    public GameGridTimer() {
        eventsList = new List<GridEvent>();
        isFrozen = false;
        LastTurn = null;
    }

    public void AddEvent(GridEvent gridEvent) {
        eventsList.Add(gridEvent);
    }

    public bool HasEvents {
        get { return eventsList.Count > 0; }
    }
    
    /// <summary>
    /// Returns early when frozen or when moves is zero or negative, so LastTurn still holds the
    /// previous turn and that turn can still be undone.
    /// </summary>
    public void DoCountDown(int moves = 1) {
        if (isFrozen || (moves <= 0)) {
            return;
        }

        InputManager.Instance.DisableInput();

        // Each counted turn replaces the journal, so only the most recent turn can be undone.
        LastTurn = new GridJournalElement(GameGrid.Instance.SavedMap);

        foreach (GridEvent ge in eventsList) {
            // Equivalent to "not finished or cyclic". Finished one-shot events are skipped and get
            // no journal entry.
            if (!ge.IsCountdownFinished || (ge.IsCountdownFinished && ge.IsCyclicEvent)) {
                // The journal entry is taken before DoEvent so it holds the pre-turn state.
                // UpdateUndoInfo then receives the event as it is after the turn.
                GridEvent cloned = LastTurn.AddGridEvent(ge);

                ge.DoEvent(moves);

                cloned.UpdateUndoInfo(ge);
            }
        }

        InputManager.Instance.EnableInput();
    }

    public void FreezeTimer(bool freeze = true) {
        this.isFrozen = freeze;
    }

    /// <summary>
    /// Unlocks the objects of each non-hidden event that owns an action of the given type, and
    /// reports whether any matched. Unlike HasEventsOfActionType, this does not skip destroyed
    /// events.
    /// </summary>
    public bool ActivateAllOfActionType(GridEventActionType actionType) {
        bool result = false;

        foreach (GridEvent ge in eventsList) {
            if ((ge.GetAction(actionType) != null) && !ge.IsHidden()) {
                ge.ActivateGameObjects();
                result = true;
            }
        }

        return result;
    }

    public bool HasEventsOfActionType(GridEventActionType actionType) {
        foreach (GridEvent ge in eventsList) {

            if (ge.Destroyed || ge.IsHidden()) {
                continue;
            }

            if (ge.GetAction(actionType) != null) {
                return true;
            }
        }

        return false;
    }

    public void DeactivateAll() {
        foreach (GridEvent ge in eventsList) {
            ge.DeactivateGameObjects();
        }
    }

    public GridJournalElement LastTurn { get; private set; }

    public bool CanUndoTurn {
        get {
            return (LastTurn != null);
        }
    }

    /// <summary>
    /// Requires LastTurn to be non-null (see CanUndoTurn). For each journal entry, the live event
    /// with the same Id gets the saved state, then runs its undo handler, then updates its object
    /// position, in that order. LastTurn is not cleared here.
    /// </summary>
    public void RestoreLastTurn() {
        foreach (GridEvent ge in LastTurn.GetAllGridEvents()) {
            foreach (GridEvent current in eventsList) {
                if (ge.Id == current.Id) {
                    current.ApplyState(ge);
                    
                    // вызываем кастомный обработчик
                    current.UndoLastAction();

                    // если мы еще живы - перемещаем ГО на последние координаты. Если нет -- уничтожаем.
                    current.UpdateGoPosition();
                }
            }
        }
    }

    public void ClearLastTurn() {
        LastTurn = null;
    }

    /// <summary>
    /// Moves each live event on row line by direction columns along X. No bounds clamping happens
    /// here, so MoveEvent receives whatever X results.
    /// </summary>
    public void ShiftHorizontalEvents(int line, int direction) {
        foreach (GridEvent ge in eventsList) {
            if (ge.Destroyed) {
                continue;
            }

            GameGrid.Point pos = ge.GetCoords();

            if (pos.Y == line) {
                ge.MoveEvent(pos.X + direction, pos.Y);
            }
        }
    }

    /// <summary>
    /// An event that needs a place keeps its current tile if that tile is free, otherwise moves to
    /// a found tile, or is destroyed when no tile exists.
    /// </summary>
    public void PrepareEventsStartPositions() {
        foreach (GridEvent ge in eventsList) {
            if (ge.IsPlaceAlwaysNeeded()) {
                GameGrid.Point newPos = GetNewEventsPos(ge.GetCoords());

                if (newPos == null) {
                    // даже рандомом не нашли новых координат - считаем, что событие
                    // не работает и как бы не существует
                    ge.DestroyGridEvent();
                } else {
                    ge.MoveEvent(newPos.X, newPos.Y);
                }
            }
        }
    }

    /// <summary>
    /// Returns null only when both the random search and the full scan fail.
    /// </summary>
    private GameGrid.Point GetNewEventsPos(GameGrid.Point initPos) {
        // если по X и Y плитка пуста и с ней все в порядке, просто возвращаем её позицию
        if (GameGrid.Instance.IsTileEmpty(initPos.X, GameGrid.Instance.Height - initPos.Y - 1)) {
            return initPos;
        }

        GameGrid.Point result = null;
        System.Random rnd = new System.Random();
        int newPosX, newPosY;
        bool finded = false;
        int rndAttempts = 0;

        // A random candidate must differ from initPos, pass the current-and-initial emptiness
        // check and hold no enemy.
        while (true) {
            newPosX = rnd.Next(GameGrid.Instance.Width);
            newPosY = rnd.Next(GameGrid.Instance.Height);

            bool isInitial = ((newPosX == initPos.X) && (newPosY == initPos.Y));

            finded = GameGrid.Instance.AreCurrentAndInitialTilesEmpty(newPosX, GameGrid.Instance.Height - newPosY - 1)
                && !GameGrid.Instance.IsTileHasEnemy(newPosX, newPosY) && !isInitial;

            if (finded) {
                break;
            }

            rndAttempts++;

            // The counter rises after each miss and is tested with >, so 101 random draws are made
            // before falling back to a full scan.
            if (rndAttempts > MAX_RANDOM_ATTEMPTS) {
                // Scans rows from Y 0 upward and columns left to right, and takes the first tile
                // that passes the same checks.
                for (int i = 0; i < GameGrid.Instance.Height; i++) {
                    for (int j = 0; j < GameGrid.Instance.Width; j++) {

                        isInitial = ((j == initPos.X) && (i == initPos.Y));

                        finded = GameGrid.Instance.AreCurrentAndInitialTilesEmpty(j, GameGrid.Instance.Height - i - 1)
                            && !GameGrid.Instance.IsTileHasEnemy(j, i) && !isInitial;

                        // вернем первую нашедшуюся координату
                        if (finded) {
                            newPosX = j;
                            newPosY = i;
                            break;
                        }
                    }

                    if (finded) {
                        break;
                    }
                }

                // Мы сделали кучу рандомных попыток, потом вообще обошли всё
                // поле и все равно не нашли свободного места. Ну тогда выходим, дальше нам нечего делать
                break;
            }
        }

        // finded is false here only when the scan also found nothing.
        if (finded) {
            result = new GameGrid.Point(newPosX, newPosY);
        }

        return result;
    }
}
