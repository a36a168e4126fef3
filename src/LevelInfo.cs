/*
 * Holds one level's progress record: completion and unlock flags, souls, time, score, world and
 * level numbers, a multiplier and an identifier. The constructor fills every field, and afterwards
 * each value except the identifier can be replaced through its property; the class computes
 * nothing itself.
 */
using UnityEngine;

public class LevelInfo
{
    /// <summary>
    /// Parameters are positional and several adjacent ones are int, so swapping time, score, world
    /// or level still compiles but stores values in the wrong fields.
    /// </summary>
    public LevelInfo(bool levelCompleted, string name, int maxSouls, int collectedSouls, int time, bool unlocked, int score, int world, int level, double multiplier, string id)
    {
        this.levelCompleted = levelCompleted;
        this.levelName = name;
        this.maxSouls = maxSouls;
        this.collectedSouls = collectedSouls;
        this.time = time;
        this.unlocked = unlocked;
        this.score = score;
        this.world = world;
        this.level = level;
        this.multiplier = multiplier;
        this.id = id;
    }

    private bool levelCompleted;
    private string levelName;
    private int maxSouls;
    private int collectedSouls;
    private int time;
    private bool unlocked;
    private int score;
    private int world;
    private int level;
    private double multiplier;
    private string id;

    /// <summary>
    /// There is no setter, so the identifier passed to the constructor stays fixed for the object's
    /// lifetime.
    /// </summary>
    public string ID
    {
        get { return id; }
    }

    public double Multiplier
    {
        get { return multiplier; }
        set { multiplier = value; }
    }

    public int World
    {
        get { return world; }
        set { world = value; }
    }

    public int Level
    {
        get { return level; }
        set { level = value; }
    }

    public bool LevelCompleted
    {
        get { return levelCompleted; }
        set { levelCompleted = value; }
    }

    public string LevelName
    {
        get { return levelName; }
        set { levelName = value; }
    }

    public int MaxSouls
    {
        get { return maxSouls; }
        set { maxSouls = value; }
    }

    /// <summary>
    /// Nothing keeps this within 0 to MaxSouls; callers must keep that range themselves.
    /// </summary>
    public int CollectedSouls
    {
        get { return collectedSouls; }
        set { collectedSouls = value; }
    }

    public int Time
    {
        get { return time; }
        set { time = value; }
    }

    /// <summary>
    /// Stored exactly as given; it is not derived here from Time, souls or Multiplier.
    /// </summary>
    public int Score
    {
        get { return score; }
        set { score = value; }
    }

    public bool Unlocked
    {
        get { return unlocked; }
        set { unlocked = value; }
    }


}
