/*
 * Code-behind for a Xamarin.Forms page compiled from XAML, whose constructor only builds the
 * declared layout.
 */
using SQLite;
using SQLiteNetExtensions.Extensions;
using LorroTix.Controls;
using LorroTix.Models;
using LorroTix.ViewModels;
using LorroTix.ViewModels.Base;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.TransferOut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferOutDetailPostView : ContentPage
    {
        public TransferOutDetailPostView()
        {
            // Builds the controls declared in XAML; named elements stay null until this call has
            // run.
            InitializeComponent();
        }
    }
}
