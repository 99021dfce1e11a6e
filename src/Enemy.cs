/*
 * Stores an enemy's grid position, derived from a flat cell index, along with an alive flag, and
 * gives mirrored coordinates from cached grid bounds; InitBounds or InitStartXY must run first so
 * that ReverseX and ReverseY use the real size.
 */
using System;

[Serializable]
public class Enemy
{
    public EnemyType type;

    /// <summary>
    /// Stays -1 until it is assigned; InitStartXY reads it to place the enemy.
    /// </summary>
    public int CellIndex = -1;

    private int cachedWidth;
    private int cachedHeight;

    private bool alive = true;

    public Enemy() { }

    public int X
    {
        get;

        set;
    }

    public int Y
    {
        get;

        set;
    }

    public int ReverseX
    {
        get
        {
            // Mirrors across the width: with width 5, X 0 maps to 4.
            return cachedWidth - X - 1;
        }
    }

    public int ReverseY
    {
        get
        {
            return cachedHeight - Y - 1;
        }
    }

    public bool IsAlive
    {
        get
        {
            return alive;
        }

        set
        {
            alive = value;
        }
    }

    public void InitStartXY(int width, int height)
    {
        InitBounds(width, height);
        // Row-major split: with width 5 and CellIndex 12, X is 2 and Y is (12 - 2) / 5 = 2.
        X = CellIndex % cachedWidth;
        Y = (CellIndex - X) / cachedWidth;
    }

    public void InitBounds(int width, int height)
    {
        cachedWidth = width;
        cachedHeight = height;
    }
}
