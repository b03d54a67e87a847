using OnlineSalesSqlite.Services;
using Syncfusion.DataSource.Extensions;
using Syncfusion.SfDataGrid.XForms;
using LorroTix.Helpers;
using LorroTix.Models;
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.SaleReturnReport
{
    /// <summary>
    /// This page supports the MVVM pattern.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnReport : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SaleReturnReport"/> class.
        /// </summary>
        public SaleReturnReport()
        {
            InitializeComponent();
            var model = new SaleReturnReportViewModel();
            // XAML bindings resolve against this view model, and assigning it after
            // InitializeComponent makes them re-evaluate.
            BindingContext = model;
            
        }

        /// <summary>
        /// Item template that shows the bound item's name.
        /// </summary>
        private DataTemplate NameItemTemplate => CreateNameItemTemplate();

        /// <summary>
        /// Second item template that shows the bound item's name.
        /// </summary>
        private DataTemplate SecondNameItemTemplate => CreateNameItemTemplate();

        /// <summary>
        /// Each property read calls this again, so every picker gets its own template instance.
        /// </summary>
        private static DataTemplate CreateNameItemTemplate()
        {
            // The factory runs once per displayed item, giving each item its own label.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 18,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                // Items without a Name property show an empty label rather than failing.
                nameLabel.SetBinding(Label.TextProperty, "Name");

                return new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal,
                    Children = { nameLabel }
                };
            });
        }
        
    }
}
