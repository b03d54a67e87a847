namespace LorroTix.SQLLIteDB
{
    /// <summary>
    /// The outcome of a sync pull or push: whether it ran through and, if not, why.
    /// </summary>
    public class ResponceModel
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; }
    }
}
