/*
 * Builds the profit report page in code, bound to the page's binding context: a filter button
 * opens a popup whose accept runs the report command, and a pager pages the report items for a
 * grid grouped by category.
 */
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
namespace LorroTix.Views.Reports.ProductWiseProfitReport
{    
    public partial class ProductWiseProfitReport : ContentPage    
    {
        private ProductWiseProfitReport ProductWiseProfitForm;
        private SfButton fullScreenPopupButton;
        private SfDataGrid dataGrid;
        private SfDataPager dataPager;
        private SfPopupLayout FullScreenDialog;

        private void InitializeComponent()
        {
            ProductWiseProfitForm = this;
            this.SetBinding(Page.TitleProperty, "PageTitle");
            NavigationPage.SetBackButtonTitle(this, "Back");

            var layout = new StackLayout();

            FullScreenDialog = new SfPopupLayout();

            fullScreenPopupButton = new SfButton
            {
                Margin = new Thickness(10),
                BackgroundColor = Color.FromRgb(64, 220, 178),
                CornerRadius = new Thickness(5),
                HeightRequest = 40,
                Text = "Show Filter",
                TextColor = Color.White
            };
            fullScreenPopupButton.SetBinding(SfButton.CommandProperty, "OpenFullScreenDialog");
            fullScreenPopupButton.SetBinding(SfButton.CommandParameterProperty, new Binding(".", source: FullScreenDialog));
            layout.Children.Add(fullScreenPopupButton);

            var noDataLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "There is no data available",
                TextColor = Color.Orange
            };
            noDataLabel.SetBinding(VisualElement.IsVisibleProperty, "NoRecordExist");
            layout.Children.Add(noDataLabel);

            dataPager = new SfDataPager
            {
                ButtonShape = ButtonShape.Circle,
                DisplayMode = PagerDisplayMode.FirstLastNumeric,
                NumericButtonCount = 20,
                PageSize = 10,
                HeightRequest = new OnPlatform<double> { Android = 50d, WinPhone = 70d, iOS = 50d }
            };
            Grid.SetRow(dataPager, 0);
            dataPager.SetBinding(VisualElement.IsVisibleProperty, "RecordExist");
            dataPager.SetBinding(SfDataPager.SourceProperty, "ProductWiseProfitReportItems");

            dataGrid = new SfDataGrid
            {
                AllowDiagonalScrolling = false,
                AllowSorting = true,
                AutoGenerateColumns = false,
                ColumnSizer = ColumnSizer.Auto,
                AllowGroupExpandCollapse = true,
                GroupCaptionTextFormat = "   {Key}",
                VerticalOverScrollMode = VerticalOverScrollMode.None
            };
            dataGrid.SetBinding(VisualElement.IsVisibleProperty, "RecordExist");
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: dataPager));
            dataGrid.GroupColumnDescriptions.Add(new GroupColumnDescription { ColumnName = "ProductCategoryName" });

            dataGrid.Columns.Add(CreateColumn("Product Name", "ProductName"));

            var branchColumn = CreateColumn("Branch", "BranchName");
            branchColumn.SetBinding(GridColumn.IsHiddenProperty, "BranchIsHide");
            dataGrid.Columns.Add(branchColumn);

            dataGrid.Columns.Add(CreateColumn("Quantity", "QtyAndSymbol"));
            dataGrid.Columns.Add(CreateColumn("Cost", "RoundCost"));
            dataGrid.Columns.Add(CreateColumn("Revenue", "RoundRevenue"));
            dataGrid.Columns.Add(CreateColumn("Gross Profit (Rs)", "RoundGrossProfit"));

            var percentageColumn = new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Percentage",
                DisplayBinding = new Binding("Percentage", stringFormat: "{0}%"),
                TextAlignment = TextAlignment.Start
            };
            dataGrid.Columns.Add(percentageColumn);

            layout.Children.Add(dataGrid);
            layout.Children.Add(dataPager);

            var popupView = new PopupView
            {
                AcceptButtonText = "Apply Filter",
                AppearanceMode = AppearanceMode.TwoButton,
                DeclineButtonText = "Cancel",
                HeaderTemplate = CreateFilterHeaderTemplate(),
                ContentTemplate = new DataTemplate(new FilterFormTemplate { root = this }.LoadDataTemplate)
            };
            popupView.SetBinding(PopupView.AcceptCommandProperty, "ShowReportCommand");
            FullScreenDialog.PopupView = popupView;
            layout.Children.Add(FullScreenDialog);

            Content = layout;
        }

        /// <summary>
        /// Shared by every column except Percentage, which needs a formatted display binding
        /// instead of a mapping name.
        /// </summary>
        private static GridTextColumn CreateColumn(string headerText, string mappingName)
        {
            return new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = headerText,
                MappingName = mappingName,
                TextAlignment = TextAlignment.Start
            };
        }
    }
}
