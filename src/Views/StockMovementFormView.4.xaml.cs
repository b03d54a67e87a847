/*
 * Code-behind for a XAML content page that builds its UI, hooks appearing and disappearing
 * handlers, and sends navigation back to the root page when a toolbar item is clicked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockMovementFormView : ContentPage
    {
        public StockMovementFormView()
        {
            InitializeComponent();
            this.Appearing += StockMovementFormView_Appearing;
            this.Disappearing += StockMovementFormView_Disappearing;
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The navigation task is not awaited, so this handler returns before the pop finishes.
            Navigation.PopToRootAsync();
        }
    }
}
