/// <summary>
/// Song numbers for GameMaster.GiveSong. The instrument gives song 1; the desert, the last level
/// before the void, gives the last one.
/// </summary>
public static class INDEX
{
    public const int DESERT = 3;
}
