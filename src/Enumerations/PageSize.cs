namespace LorroTix.Enumerations
{
    /// <summary>
    /// The paper size of a printed document, sent as its name in the print route.
    /// </summary>
    public enum PageSize
    {
        A4 = 0,
        A4Small = 1
    }
}
