/*
 * Builds the report page in code: a filter popup button, a no-data label, and a grid showing
 * ten-row pages.
 */
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace LorroTix.Views
{
    public partial class InventoryDetailWithValueReportFormView : ContentPage
    {
        /// <summary>
        /// Controls are created before any setup, because the filter button's command parameter
        /// binds to the popup instance.
        /// </summary>
        private void InitializeComponent()
        {
            var scrollView = new ScrollView();
            var mainLayout = new StackLayout();

            InventoryDetailWithValueReportForm = this;
            fullScreenPopupButton = new SfButton { StyleId = "fullScreenPopupButton" };
            dataGrid = new SfDataGrid { StyleId = "dataGrid" };
            dataPager = new SfDataPager { StyleId = "dataPager" };
            FullScreenDialog = new SfPopupLayout { StyleId = "FullScreenDialog" };

            if (StyleId == null)
            {
                StyleId = "InventoryDetailWithValueReportForm";
            }
            NavigationPage.SetBackButtonTitle(this, "Back");
            SetBinding(TitleProperty, new Binding("PageTitle"));

            fullScreenPopupButton.Text = "Show Filter";
            fullScreenPopupButton.CornerRadius = new Thickness(5);
            fullScreenPopupButton.BackgroundColor = Color.FromHex("#40DCB2");
            fullScreenPopupButton.Margin = new Thickness(10, 10, 10, 10);
            fullScreenPopupButton.TextColor = Color.White;
            fullScreenPopupButton.HeightRequest = 40;
            fullScreenPopupButton.SetBinding(SfButton.CommandProperty, new Binding("OpenFullScreenDialog"));
            fullScreenPopupButton.SetBinding(SfButton.CommandParameterProperty, new Binding(".", source: FullScreenDialog));
            mainLayout.Children.Add(fullScreenPopupButton);

            var noRecordLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "There is no data available",
                TextColor = Color.Orange
            };
            noRecordLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoRecordExist"));
            mainLayout.Children.Add(noRecordLabel);

            var decimalConverter = (IValueConverter)Application.Current.Resources["DecimalConverter"];

            dataGrid.AutoGenerateColumns = false;
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: dataPager));
            dataGrid.AllowSorting = true;
            dataGrid.ColumnSizer = ColumnSizer.Star;
            dataGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("RecordExist"));
            dataGrid.AllowDiagonalScrolling = true;
            dataGrid.VerticalOverScrollMode = VerticalOverScrollMode.Bounce;

            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Code",
                MappingName = "Code",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Product",
                MappingName = "ProductName",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Category",
                MappingName = "ProductCategoryName",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Brand Name",
                MappingName = "BrandName",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Warehouse",
                MappingName = "WarehouseName",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Quantity",
                DisplayBinding = new Binding("QtyAndSymbol", converter: decimalConverter),
                TextAlignment = TextAlignment.End,
                HeaderFontAttribute = FontAttributes.Bold
            });

            var costColumn = new GridTextColumn
            {
                DisplayBinding = new Binding("Cost", converter: decimalConverter, stringFormat: "{0:#,#0.00}"),
                TextAlignment = TextAlignment.End,
                HeaderFontAttribute = FontAttributes.Bold
            };
            costColumn.SetBinding(GridColumn.HeaderTextProperty, new Binding("CostColumnWithCurrencyCode"));
            dataGrid.Columns.Add(costColumn);

            var valueColumn = new GridTextColumn
            {
                DisplayBinding = new Binding("StockValue", converter: decimalConverter, stringFormat: "{0:#,#0.00}"),
                TextAlignment = TextAlignment.End,
                HeaderFontAttribute = FontAttributes.Bold
            };
            valueColumn.SetBinding(GridColumn.HeaderTextProperty, new Binding("ValueColumnWithCurrencyCode"));
            dataGrid.Columns.Add(valueColumn);

            mainLayout.Children.Add(dataGrid);

            Grid.SetRow(dataPager, 0);
            dataPager.PageSize = 10;
            dataPager.HeightRequest = 50;
            dataPager.NumericButtonCount = 20;
            dataPager.SetBinding(VisualElement.IsVisibleProperty, new Binding("RecordExist"));
            dataPager.DisplayMode = PagerDisplayMode.FirstLastNumeric;
            dataPager.ButtonShape = ButtonShape.Circle;
            dataPager.SetBinding(SfDataPager.SourceProperty, new Binding("InventoryDetailReportItems"));
            dataPager.HeightRequest = new OnPlatform<double> { iOS = 50, Android = 50, WinPhone = 70 };
            mainLayout.Children.Add(dataPager);

            var popupView = new PopupView
            {
                AppearanceMode = AppearanceMode.TwoButton,
                DeclineButtonText = "Cancel",
                AcceptButtonText = "Apply Filter"
            };
            popupView.SetBinding(PopupView.AcceptCommandProperty, new Binding("ShowReportCommand"));

            popupView.HeaderTemplate = CreateFilterHeaderTemplate();
            popupView.ContentTemplate = new DataTemplate(CreateFilterFormContent);

            FullScreenDialog.PopupView = popupView;
            mainLayout.Children.Add(FullScreenDialog);

            scrollView.Content = mainLayout;
            Content = scrollView;
        }
    }
}
