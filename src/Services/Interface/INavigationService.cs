/*
 * Declares page navigation keyed by view model type. It has generic overloads constrained to
 * ViewModelBase, Type-based overloads, back-stack operations and a connectivity check.
 */
using System.Threading.Tasks;
using LorroTix.ViewModels.Base;

namespace LorroTix.Services.Interface
{
    public interface INavigationService
    {
        Task InitializeAsync();

        Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase;

        /// <summary>
        /// When a caller passes an extra int, overload resolution picks this overload over the
        /// single-parameter one.
        /// </summary>
        Task NavigateToAsync<TViewModel>(object parameter, int ind) where TViewModel : ViewModelBase;

        Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;

        Task NavigateToPushAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;

        /// <summary>
        /// The Type overloads carry no ViewModelBase constraint, so a wrong type compiles here,
        /// unlike in the generic overloads.
        /// </summary>
        Task NavigateToAsync(System.Type viewModelType);

        /// <summary>
        /// Returns a bool inside a Task, so the connectivity check must be awaited.
        /// </summary>
        Task<bool> IsInternetConnectedAsync();
        Task ClearBackStack();

        Task NavigateToAsync(System.Type viewModelType, object parameter);

        Task NavigateBackAsync();

        Task RemoveLastFromBackStackAsync();

        Task PopToRootAsync();
    }
}
