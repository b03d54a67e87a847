using System.Threading.Tasks;
using LorroTix.Models;
using LorroTix.Services.Interface;

namespace LorroTix.Services.Helper
{
    public interface ICompanySelector
    {
        /// <summary>
        /// Makes company the active one: writes its slug, name, currency, options, captions,
        /// terms, PDF templates and branch into settings.
        /// </summary>
        Task SelectAsync(ISettingsService settingsService, Company company);
    }
}
