namespace LorroTix.Enumerations
{
    /// <summary>
    /// The direction of a sync. Pull is the download from the server, the same as Down.
    /// </summary>
    public enum Sync
    {
        Both = 0,
        Down = 1,
        Pull = Down
    }
}
