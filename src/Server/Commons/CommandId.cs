namespace Server.Commons
{
    /// <summary>
    /// Command ids shared by the servers. Login matches the game's CommandCode.Login;
    /// LoginZoneInfo is not a command this game sends.
    /// </summary>
    public enum CommandId
    {
        Login = 2,
        LoginZoneInfo = 5
    }
}
