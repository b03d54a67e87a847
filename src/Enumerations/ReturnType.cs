namespace LorroTix.Enumerations
{
    /// <summary>
    /// What the repository fills from a response: the single Model or the ModelList.
    /// </summary>
    public enum ReturnType
    {
        Model = 0,
        ModelList = 1
    }
}
