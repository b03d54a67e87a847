using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class InventoryAdjustmentDetailPostView : ContentPage
    {
        public InventoryAdjustmentDetailPostView()
        {
            // Builds the XAML layout; named page elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
