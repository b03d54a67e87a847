/*
 * Builds the sale order report page in code: the filter button passes the popup to the bound
 * OpenFullScreenDialog command, the pager splits SaleOrderReportItems into pages of ten, and the
 * grid shows only the pager's current page.
 */
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.SaleOrderReport
{
    public partial class SaleOrderReport : ContentPage
    {
        private SaleOrderReport SaleOrderReportForm;
        private SfButton fullScreenPopupButton;
        private SfDataGrid dataGrid;
        private SfDataPager dataPager;
        private SfPopupLayout FullScreenDialog;

        private void InitializeComponent()
        {
            SaleOrderReportForm = this;
            StyleId = "SaleOrderReportForm";
            SetBinding(TitleProperty, new Binding("PageTitle"));
            NavigationPage.SetBackButtonTitle(this, "Back");

            var scrollView = new ScrollView();
            var layout = new StackLayout();

            FullScreenDialog = new SfPopupLayout { StyleId = "FullScreenDialog" };
            dataPager = new SfDataPager { StyleId = "dataPager" };
            dataGrid = new SfDataGrid { StyleId = "dataGrid" };
            fullScreenPopupButton = new SfButton { StyleId = "fullScreenPopupButton" };

            fullScreenPopupButton.Margin = new Thickness(10, 10, 10, 10);
            fullScreenPopupButton.BackgroundColor = Color.FromHex("#40DCB2");
            fullScreenPopupButton.SetBinding(SfButton.CommandProperty, new Binding("OpenFullScreenDialog"));
            fullScreenPopupButton.SetBinding(SfButton.CommandParameterProperty, new Binding(".", source: FullScreenDialog));
            fullScreenPopupButton.CornerRadius = new Thickness(5);
            fullScreenPopupButton.HeightRequest = 40;
            fullScreenPopupButton.Text = "Show Filter";
            fullScreenPopupButton.TextColor = Color.White;
            layout.Children.Add(fullScreenPopupButton);

            var noDataLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "There is no data available",
                TextColor = Color.Orange
            };
            noDataLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoRecordExist"));
            layout.Children.Add(noDataLabel);

            dataGrid.AllowDiagonalScrolling = false;
            dataGrid.AllowSorting = true;
            dataGrid.AutoGenerateColumns = false;
            dataGrid.ColumnSizer = ColumnSizer.Star;
            dataGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("RecordExist"));
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: dataPager));
            dataGrid.VerticalOverScrollMode = VerticalOverScrollMode.None;

            var branchColumn = new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Branch",
                MappingName = "BranchName",
                TextAlignment = TextAlignment.Start
            };
            branchColumn.SetBinding(GridColumn.IsHiddenProperty, new Binding("BranchIsHide"));
            dataGrid.Columns.Add(branchColumn);

            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Number",
                MappingName = "Number",
                TextAlignment = TextAlignment.Start
            });

            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Reference",
                MappingName = "Reference",
                TextAlignment = TextAlignment.Start
            });

            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Customer Name",
                MappingName = "CustomerName",
                TextAlignment = TextAlignment.Start
            });

            var masterGroupColumn = new GridTextColumn { HeaderFontAttribute = FontAttributes.Bold };
            masterGroupColumn.SetBinding(GridColumn.HeaderTextProperty, new Binding("MasterGroupCaption"));
            masterGroupColumn.SetBinding(GridColumn.IsHiddenProperty, new Binding("MasterGroupIsHide"));
            masterGroupColumn.MappingName = "MasterGroupName";
            masterGroupColumn.TextAlignment = TextAlignment.Start;
            dataGrid.Columns.Add(masterGroupColumn);

            var dateColumn = new GridTextColumn
            {
                DisplayBinding = new Binding("Date", converter: GetConverter("UtcToLocalDateTimeConverter"), stringFormat: "{0:MM-dd-yyyy}"),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Date",
                MappingName = "Date",
                TextAlignment = TextAlignment.Start
            };
            dataGrid.Columns.Add(dateColumn);

            var deliveryDateColumn = new GridTextColumn
            {
                DisplayBinding = new Binding("DeliveryDate", converter: GetConverter("UtcToLocalDateTimeConverter"), stringFormat: "{0:MM-dd-yyyy}"),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Delivery Date",
                MappingName = "DeliveryDate",
                TextAlignment = TextAlignment.Start
            };
            dataGrid.Columns.Add(deliveryDateColumn);

            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Order Amount",
                MappingName = "NetAmountAndCurrencyCode",
                TextAlignment = TextAlignment.Start
            });

            var statusColumn = new GridTextColumn
            {
                DisplayBinding = new Binding("Status", converter: GetConverter("EnumDescriptionConverter")),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Status",
                MappingName = "Status",
                TextAlignment = TextAlignment.Center
            };
            dataGrid.Columns.Add(statusColumn);

            layout.Children.Add(dataGrid);

            Grid.SetRow(dataPager, 0);
            dataPager.ButtonShape = Syncfusion.SfDataGrid.XForms.DataPager.ButtonShape.Circle;
            dataPager.DisplayMode = PagerDisplayMode.FirstLastNumeric;
            dataPager.HeightRequest = 50;
            dataPager.SetBinding(VisualElement.IsVisibleProperty, new Binding("RecordExist"));
            dataPager.NumericButtonCount = 20;
            dataPager.PageSize = 10;
            dataPager.SetBinding(SfDataPager.SourceProperty, new Binding("SaleOrderReportItems"));
            dataPager.HeightRequest = new OnPlatform<double> { Android = 50, WinPhone = 70, iOS = 50 };
            layout.Children.Add(dataPager);

            var popupView = new PopupView();
            popupView.AcceptButtonText = "Apply Filter";
            popupView.SetBinding(PopupView.AcceptCommandProperty, new Binding("ShowReportCommand"));
            popupView.AppearanceMode = AppearanceMode.TwoButton;
            popupView.DeclineButtonText = "Cancel";
            popupView.HeaderTemplate = CreateFilterHeaderTemplate();
            popupView.ContentTemplate = new DataTemplate(LoadFilterContentTemplate);
            FullScreenDialog.PopupView = popupView;
            layout.Children.Add(FullScreenDialog);

            scrollView.Content = layout;
            Content = scrollView;
        }

        /// <summary>
        /// Looks in the page's own resources first and falls back to the application's, so a page
        /// entry overrides an application-wide one; a value stored under the key that is not a
        /// converter throws on the cast.
        /// </summary>
        private IValueConverter GetConverter(string key)
        {
            object converter;
            if (Resources != null && Resources.TryGetValue(key, out converter))
            {
                return (IValueConverter)converter;
            }
            return (IValueConverter)Application.Current.Resources[key];
        }

    }
}
