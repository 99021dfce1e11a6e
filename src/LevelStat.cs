using System;

/// <summary>
/// Best results of a passed level, kept in the save. BestMoves is 0 until a finished game sets it.
/// </summary>
[Serializable]
public class LevelStat
{
    public int BestMoves;
    public int BestStars;
    public int BestScore;
}
