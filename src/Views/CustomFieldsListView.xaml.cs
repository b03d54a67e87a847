/*
 * Xamarin.Forms page code-behind whose only work is building the page declared in its compiled
 * XAML.
 */
using LorroTix.Behaviors;
using LorroTix.Models;
using LorroTix.ViewModels;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomFieldsListView : ContentPage
    {
        public CustomFieldsListView()
        {
            // Creates the XAML-declared elements; code using named elements must run after this
            // call.
            InitializeComponent();

        }
    }
}
