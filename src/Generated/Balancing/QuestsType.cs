namespace PELSALIA.AoK.Generated.Balancing
{
    /// <summary>
    /// Quest ids of the quest table. None (0) stands for no quest; any other value is the id of a
    /// quest row.
    /// </summary>
    public enum QuestsType
    {
        None = 0,
    }
}
