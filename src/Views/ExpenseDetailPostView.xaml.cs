using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfAutoComplete.XForms;
using LorroTix.Models;
using LorroTix.Helpers;
using Syncfusion.XForms.PopupLayout;
using LorroTix.ViewModels;
using LorroTix.Services;
using Xamarin.Forms.Extended;
using Syncfusion.XForms.ComboBox;
using LorroTix.ViewModels.Expense;
using Syncfusion.XForms.MaskedEdit;
using Syncfusion.Licensing;
using Syncfusion.XForms.Buttons;
using static LorroTix.ViewModels.Expense.ExpenseDetailPostViewModel;


namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseDetailPostView : ContentPage
    {
        public ExpenseDetailPostView()
        {
            // Builds the controls declared in the page's XAML; any code touching named elements
            // must run after this call, since they are null before it.
            InitializeComponent();
        }
    }
}
