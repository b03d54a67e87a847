namespace LorroTix.Enumerations
{
    /// <summary>
    /// The save action a document page asks for, passed by its name as the command parameter.
    /// Kept out of a LorroTix.Enum namespace, which would hide System.Enum from every
    /// LorroTix.* file that calls Enum.Parse.
    /// </summary>
    public enum SaveType
    {
        SaveAndClose,
        SaveAndNew,
        SaveAndContinue,
        SaveAndApprove,
        Revise
    }
}
