using System;

namespace LorroTix.Models
{
    /// <summary>
    /// The installed app's version, supplied by each platform through DependencyService.
    /// </summary>
    public interface IAppVersion
    {
        string GetVersion();
    }
}
