/*
 * Serializable snapshot of a game in progress: map cells, map size, block scale, counters, level,
 * score and time, each held as a plain get/set pair. Only Map does more. Its setter stores a copy,
 * so later changes to the caller's array leave the saved map unchanged, while its getter hands out
 * the stored array itself.
 */
using System;

/// <summary>
/// Class chứa state hiện tại của game
/// </summary>
[Serializable]
public class SaveGameState
{
    #region Private fields

    private int[,] _map;

    private int _mapWidth;

    private int _mapHeight;

    private float _blockScale;

    private int _zeroCount;

    private int _numberOfPokemonSpecies;

    private int _rebornCount;

    private int _level;

    private int _score;

    private int _time;

    #endregion

    #region Public properties

    public int[,] Map
    {
        get { return _map; }
        // Clone copies every int cell, since ints are value types; a null value throws
        // NullReferenceException here.
        set { _map = (int[,])value.Clone(); }
    }

    public int MapWidth
    {
        get { return _mapWidth; }
        set { _mapWidth = value; }
    }

    public int MapHeight
    {
        get { return _mapHeight; }
        set { _mapHeight = value; }
    }

    public float BlockScale
    {
        get { return _blockScale; }
        set { _blockScale = value; }
    }

    public int ZeroCount
    {
        get { return _zeroCount; }
        set { _zeroCount = value; }
    }

    public int NumberOfPokemonSpecies
    {
        get { return _numberOfPokemonSpecies; }
        set { _numberOfPokemonSpecies = value; }
    }

    public int RebornCount
    {
        get { return _rebornCount; }
        set { _rebornCount = value; }
    }

    public int Level
    {
        get { return _level;}
        set { _level = value; }
    }

    public int Score
    {
        get { return _score;}
        set { _score = value;}
    }

    public int Time
    {
        get { return _time; }
        set { _time = value; }
    }
    #endregion
}
