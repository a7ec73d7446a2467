namespace PELSALIA.AoK.Generated.Balancing
{
    /// <summary>
    /// One member per row of the player level table: each value equals its level number, and None
    /// (0) is the value of an unset field. The member count minus one is the maximum player level,
    /// so the table must hold a row for every level listed here.
    /// </summary>
    public enum PlayerlevelsType
    {
        None = 0,
        Playerlevel1 = 1,
        Playerlevel2 = 2,
        Playerlevel3 = 3,
        Playerlevel4 = 4,
        Playerlevel5 = 5,
        Playerlevel6 = 6,
    }
}
