/*
 * Builds a page whose layout comes from its compiled XAML, with no logic of its own here.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.ViewModels;
using LorroTix.Models;
using Xamarin.Essentials;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockMovementFormView : ContentPage
    {
        public StockMovementFormView()
        {
            // Creates the XAML-declared elements; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
