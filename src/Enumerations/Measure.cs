namespace LorroTix.Enumerations
{
    /// <summary>
    /// The measure of a unit, stored as its number in the local Unit table (the app names no value).
    /// </summary>
    public enum Measure
    {
    }
}
