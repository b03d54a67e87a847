/*
 * Builds the vendor ledger report page in code: a filter button opens a popup, and a grid shows
 * the rows of the pager's current page, taken from VendorLedgerReportItems.
 */
using Refit;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class VendorLedgerReportFormView : ContentPage
    {
        private VendorLedgerReportFormView VendorLedgerReportForm;
        private SfButton fullScreenPopupButton;
        private SfDataGrid dataGrid;
        private SfDataPager dataPager;
        private SfPopupLayout FullScreenDialog;

        /// <summary>
        /// The popup and pager are created first because the button passes the popup as its command
        /// parameter and the grid binds to the pager.
        /// </summary>
        private void InitializeComponent()
        {
            VendorLedgerReportForm = this;
            if (StyleId == null)
            {
                StyleId = "VendorLedgerReportForm";
            }
            NavigationPage.SetBackButtonTitle(this, "Back");
            SetBinding(TitleProperty, new Binding("PageTitle"));

            var decimalConverter = (IValueConverter)Application.Current.Resources["DecimalConverter"];
            var utcToLocalDateTimeConverter = (IValueConverter)Application.Current.Resources["UtcToLocalDateTimeConverter"];

            FullScreenDialog = new SfPopupLayout { StyleId = "FullScreenDialog" };
            dataPager = new SfDataPager { StyleId = "dataPager" };
            dataGrid = new SfDataGrid { StyleId = "dataGrid" };

            var layout = new StackLayout();

            fullScreenPopupButton = new SfButton
            {
                StyleId = "fullScreenPopupButton",
                Text = "Show Filter",
                CornerRadius = new Thickness(5d),
                BackgroundColor = Color.FromHex("#40DCB2"),
                Margin = new Thickness(10d, 10d, 10d, 10d),
                TextColor = Color.White,
                HeightRequest = 40d
            };
            fullScreenPopupButton.SetBinding(SfButton.CommandProperty, new Binding("OpenFullScreenDialog"));
            fullScreenPopupButton.SetBinding(SfButton.CommandParameterProperty, new Binding(".", source: FullScreenDialog));
            layout.Children.Add(fullScreenPopupButton);

            var noDataLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "There is no data available",
                TextColor = Color.Orange
            };
            noDataLabel.SetBinding(IsVisibleProperty, new Binding("NoRecordExist"));
            layout.Children.Add(noDataLabel);

            dataGrid.AutoGenerateColumns = false;
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: dataPager));
            dataGrid.AllowSorting = true;
            dataGrid.ColumnSizer = ColumnSizer.Auto;
            dataGrid.SetBinding(IsVisibleProperty, new Binding("RecordExist"));
            dataGrid.AllowDiagonalScrolling = false;
            dataGrid.VerticalOverScrollMode = VerticalOverScrollMode.None;

            var dateColumn = new GridTextColumn
            {
                TextAlignment = TextAlignment.Start,
                HeaderText = "Date",
                MappingName = "Date",
                DisplayBinding = new Binding("Date", converter: utcToLocalDateTimeConverter, stringFormat: "{0:MM-dd-yyyy}"),
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(dateColumn);

            var referenceColumn = new GridTextColumn
            {
                TextAlignment = TextAlignment.Start,
                MappingName = "Reference",
                HeaderText = "Reference",
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(referenceColumn);

            var branchColumn = new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Branch",
                MappingName = "BranchName"
            };
            branchColumn.SetBinding(GridColumn.IsHiddenProperty, new Binding("BranchIsHide"));
            branchColumn.TextAlignment = TextAlignment.Start;
            dataGrid.Columns.Add(branchColumn);

            var narrationColumn = new GridTextColumn
            {
                MaximumWidth = 700d,
                MappingName = "Narration",
                HeaderText = "Narration",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(narrationColumn);

            var masterGroupColumn = new GridTextColumn { MappingName = "MasterGroupName" };
            masterGroupColumn.SetBinding(GridColumn.HeaderTextProperty, new Binding("MasterGroupCaption"));
            masterGroupColumn.TextAlignment = TextAlignment.Start;
            masterGroupColumn.SetBinding(GridColumn.IsHiddenProperty, new Binding("MasterGroupIsHide"));
            masterGroupColumn.HeaderFontAttribute = FontAttributes.Bold;
            dataGrid.Columns.Add(masterGroupColumn);

            var debitColumn = new GridTextColumn { MappingName = "DebitGuest" };
            debitColumn.SetBinding(GridColumn.HeaderTextProperty, new Binding("DebitHeader"));
            debitColumn.DisplayBinding = new Binding("DebitGuest", converter: decimalConverter, stringFormat: "{0:#,#0.00}");
            debitColumn.TextAlignment = TextAlignment.End;
            debitColumn.HeaderFontAttribute = FontAttributes.Bold;
            dataGrid.Columns.Add(debitColumn);

            var creditColumn = new GridTextColumn { MappingName = "CreditGuest" };
            creditColumn.SetBinding(GridColumn.HeaderTextProperty, new Binding("CreditHeader"));
            creditColumn.DisplayBinding = new Binding("CreditGuest", converter: decimalConverter, stringFormat: "{0:#,#0.00}");
            creditColumn.TextAlignment = TextAlignment.End;
            creditColumn.HeaderFontAttribute = FontAttributes.Bold;
            dataGrid.Columns.Add(creditColumn);

            var balanceColumn = new GridTextColumn { MappingName = "Balance" };
            balanceColumn.SetBinding(GridColumn.HeaderTextProperty, new Binding("BalanceHeader"));
            balanceColumn.DisplayBinding = new Binding("Balance", converter: decimalConverter, stringFormat: "{0:#,#0.00}");
            balanceColumn.TextAlignment = TextAlignment.End;
            balanceColumn.HeaderFontAttribute = FontAttributes.Bold;
            dataGrid.Columns.Add(balanceColumn);

            layout.Children.Add(dataGrid);

            Grid.SetRow(dataPager, 0);
            dataPager.PageSize = 10;
            dataPager.HeightRequest = 50d;
            dataPager.NumericButtonCount = 20;
            dataPager.DisplayMode = PagerDisplayMode.FirstLastNumber;
            dataPager.ButtonShape = ButtonShape.Circle;
            dataPager.SetBinding(IsVisibleProperty, new Binding("RecordExist"));
            dataPager.SetBinding(SfDataPager.SourceProperty, new Binding("VendorLedgerReportItems"));
            dataPager.HeightRequest = new OnPlatform<double> { iOS = 50d, Android = 50d, WinPhone = 70d };
            layout.Children.Add(dataPager);

            var popupView = new PopupView
            {
                AppearanceMode = AppearanceMode.TwoButton,
                DeclineButtonText = "Cancel"
            };
            popupView.SetBinding(PopupView.AcceptCommandProperty, new Binding("ShowReportCommand"));
            popupView.AcceptButtonText = "Apply Filter";
            popupView.HeaderTemplate = CreateFilterHeaderTemplate();
            popupView.ContentTemplate = new DataTemplate(CreateFilterView);
            FullScreenDialog.PopupView = popupView;
            layout.Children.Add(FullScreenDialog);

            var scrollView = new ScrollView { Content = layout };
            Content = scrollView;
        }
    }
}
