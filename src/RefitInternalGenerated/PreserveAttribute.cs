using System;

namespace LorroTix.RefitInternalGenerated
{
    /// <summary>
    /// Marks the hand-kept Refit clients in Api/Interface as kept by the linker. It carries no
    /// behaviour of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}
