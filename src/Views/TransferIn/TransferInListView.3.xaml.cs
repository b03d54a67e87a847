/*
 * Constructs the transfer-in list page and loads its layout declared in XAML.
 */
namespace LorroTix.Views.TransferIn
{
    using LorroTix.Core.Paged;
    using LorroTix.Extensions;
    using LorroTix.Behaviors;

    using Syncfusion.ListView.XForms;
    using Syncfusion.SfPullToRefresh.XForms;
    using Xamarin.Forms;
    using ListViewParameter = LorroTix.Services.ListViewParameterHelper;
    using LorroTix.ViewModels.TransferIn;

    public partial class TransferInListView
    {
        public TransferInListView()
        {
            // Must run before any named XAML element is used, because this call creates those
            // elements and assigns them.
            InitializeComponent();
        }
    }
}
