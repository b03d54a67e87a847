/*
 * Page code-behind that builds the XAML layout, attaches a fresh TransferOutPostViewModel for
 * bindings, and titles the form from a localized term.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Acr.UserDialogs;
using listview = Syncfusion.ListView.XForms;
using popuplayout = Syncfusion.XForms.PopupLayout;

using LorroTix.Behaviors;

namespace LorroTix.Views.TransferOut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferOutPostView : ContentPage
    {
        clsSecurity SECURITY = new clsSecurity();

        public TransferOutPostView()
        {
            InitializeComponent();
            BindingContext = new ViewModels.TransferOutPostViewModel();
            // TransferOutForm is assigned inside InitializeComponent, so this must run after it.
            this.TransferOutForm.Title = L10n.Term(".moduleList.TransferOut");
        }
    }
}
