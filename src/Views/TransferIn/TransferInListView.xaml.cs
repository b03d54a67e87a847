using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static LorroTix.Data.BaseAppData;
using LorroTix.Data.TransferIn;

namespace LorroTix.Views.TransferIn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferInListView : ContentPage
    {
        public TransferInListView()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
