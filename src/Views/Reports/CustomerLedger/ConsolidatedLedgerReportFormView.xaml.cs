using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.ViewModels;
using LorroTix.Models;
using LorroTix.Views;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using LorroTix.Views.Reports.CustomerLedger;
using LorroTix.Controls;
using Device = Xamarin.Forms.Device;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;


namespace LorroTix.Views.Reports.CustomerLedger
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsolidatedLedgerReportFormView : ContentPage
    {
        private ConsolidatedLedgerReportFormView ConsolidatedLedgerReportForm;
        private SfButton fullScreenPopupButton;
        private SfDataGrid dataGrid;
        private SfDataPager dataPager;
        private SfPopupLayout FullScreenDialog;

        public object NameEntry { get; }
        public ConsolidatedLedgerReportFormView()
        {
            InitializeComponent();
            // AlternationCount of 2 makes rows alternate between two styles, which gives the
            // striped grid together with the style set next.
            this.dataGrid.AlternationCount = 2;
            this.dataGrid.GridStyle = new CustomStyles();

            BindableToolbarItem toolbarItemFilter = new BindableToolbarItem();
            BindableToolbarItem toolbarItemPrint3Dot = new BindableToolbarItem();
            BindableToolbarItem toolbarItemSend3Dot = new BindableToolbarItem();

            // Only iOS and Android get toolbar items; on any other platform the page shows none.
            switch (Device.RuntimePlatform)
            {
                // iOS gets a single primary icon whose command opens the action sheet, instead of
                // the two menu entries used on Android.
                case Device.iOS:
                    toolbarItemFilter.SetBinding(ToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                    toolbarItemFilter.IsVisible = true;
                    toolbarItemFilter.IconImageSource = "toolbar.png";
                    toolbarItemFilter.Order = ToolbarItemOrder.Primary;
                    this.ToolbarItems.Add(toolbarItemFilter);
                    break;
                case Device.Android:
                    toolbarItemPrint3Dot.SetBinding(ToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
                    toolbarItemPrint3Dot.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    // Secondary order puts the item in the overflow menu; entries appear in the
                    // order added, so Download PDF comes before Send.
                    toolbarItemPrint3Dot.Order = ToolbarItemOrder.Secondary;
                    toolbarItemPrint3Dot.Text = "Download PDF";
                    this.ToolbarItems.Add(toolbarItemPrint3Dot);
                    toolbarItemSend3Dot.SetBinding(ToolbarItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
                    // Both entries bind to ShowCopyPrintButton, so they are shown or hidden
                    // together.
                    toolbarItemSend3Dot.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    toolbarItemSend3Dot.Order = ToolbarItemOrder.Secondary;
                    toolbarItemSend3Dot.Text = "Send";
                    this.ToolbarItems.Add(toolbarItemSend3Dot);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Grid and pager show only while RecordExist; the label only while NoRecordExist.
        /// </summary>
        private void InitializeComponent()
        {
            ConsolidatedLedgerReportForm = this;

            NavigationPage.SetBackButtonTitle(this, "Back");
            this.SetBinding(TitleProperty, "PageTitle");

            var dateConverter = (IValueConverter)Application.Current.Resources["UtcToLocalDateTimeConverter"];
            var decimalConverter = (IValueConverter)Application.Current.Resources["DecimalConverter"];

            var popupView = new PopupView
            {
                AppearanceMode = AppearanceMode.TwoButton,
                DeclineButtonText = "Cancel",
                AcceptButtonText = "Apply Filter",
                HeaderTemplate = CreateFilterHeaderTemplate(),
                ContentTemplate = new DataTemplate(new FilterFormTemplate { root = this }.LoadDataTemplate)
            };
            popupView.SetBinding(PopupView.AcceptCommandProperty, "ShowReportCommand");

            FullScreenDialog = new SfPopupLayout
            {
                PopupView = popupView
            };

            fullScreenPopupButton = new SfButton
            {
                Text = "Show Filter",
                CornerRadius = new Thickness(5),
                BackgroundColor = Color.FromRgb(64, 220, 178),
                Margin = new Thickness(10, 10, 10, 10),
                TextColor = Color.White,
                HeightRequest = 40
            };
            fullScreenPopupButton.SetBinding(SfButton.CommandProperty, "OpenFullScreenDialog");
            fullScreenPopupButton.SetBinding(SfButton.CommandParameterProperty, new Binding { Source = FullScreenDialog });

            var noDataLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "There is no data available",
                TextColor = Color.Orange
            };
            noDataLabel.SetBinding(IsVisibleProperty, "NoRecordExist");

            dataPager = new SfDataPager
            {
                PageSize = 10,
                NumericButtonCount = 20,
                DisplayMode = PagerDisplayMode.FirstLastNumeric,
                ButtonShape = ButtonShape.Circle,
                HeightRequest = new OnPlatform<double> { iOS = 50, Android = 50, WinPhone = 70 }
            };
            Grid.SetRow(dataPager, 0);
            dataPager.SetBinding(IsVisibleProperty, "RecordExist");
            dataPager.SetBinding(SfDataPager.SourceProperty, "ConsolidatedLedgerReportItems");

            dataGrid = new SfDataGrid
            {
                AutoGenerateColumns = false,
                AllowSorting = true,
                ColumnSizer = ColumnSizer.Auto,
                AllowDiagonalScrolling = false,
                VerticalOverScrollMode = VerticalOverScrollMode.None
            };
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: dataPager));
            dataGrid.SetBinding(IsVisibleProperty, "RecordExist");

            var dateColumn = new GridTextColumn
            {
                TextAlignment = TextAlignment.Start,
                HeaderText = "Date",
                DisplayBinding = new Binding("Date", converter: dateConverter, stringFormat: "{0:MM-dd-yyyy}"),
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
                MappingName = "BranchName",
                TextAlignment = TextAlignment.Start
            };
            branchColumn.SetBinding(GridColumn.IsHiddenProperty, "BranchIsHide");
            dataGrid.Columns.Add(branchColumn);

            var narrationColumn = new GridTextColumn
            {
                MaximumWidth = 700,
                MappingName = "Narration",
                HeaderText = "Narration",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(narrationColumn);

            var masterGroupColumn = new GridTextColumn
            {
                MappingName = "MasterGroupName",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            };
            masterGroupColumn.SetBinding(GridColumn.HeaderTextProperty, "MasterGroupCaption");
            masterGroupColumn.SetBinding(GridColumn.IsHiddenProperty, "MasterGroupIsHide");
            dataGrid.Columns.Add(masterGroupColumn);

            var debitColumn = new GridTextColumn
            {
                DisplayBinding = new Binding("DebitGuest", converter: decimalConverter, stringFormat: "{0:#,#0.00}"),
                TextAlignment = TextAlignment.End,
                HeaderFontAttribute = FontAttributes.Bold
            };
            debitColumn.SetBinding(GridColumn.HeaderTextProperty, "DebitHeader");
            dataGrid.Columns.Add(debitColumn);

            var creditColumn = new GridTextColumn
            {
                DisplayBinding = new Binding("CreditGuest", converter: decimalConverter, stringFormat: "{0:#,#0.00}"),
                TextAlignment = TextAlignment.End,
                HeaderFontAttribute = FontAttributes.Bold
            };
            creditColumn.SetBinding(GridColumn.HeaderTextProperty, "CreditHeader");
            dataGrid.Columns.Add(creditColumn);

            var balanceColumn = new GridTextColumn
            {
                DisplayBinding = new Binding("Balance", converter: decimalConverter, stringFormat: "{0:#,#0.00}"),
                TextAlignment = TextAlignment.End,
                HeaderFontAttribute = FontAttributes.Bold
            };
            balanceColumn.SetBinding(GridColumn.HeaderTextProperty, "BalanceHeader");
            dataGrid.Columns.Add(balanceColumn);

            var layout = new StackLayout();
            layout.Children.Add(fullScreenPopupButton);
            layout.Children.Add(noDataLabel);
            layout.Children.Add(dataGrid);
            layout.Children.Add(dataPager);
            layout.Children.Add(FullScreenDialog);

            Content = new ScrollView
            {
                Content = layout
            };
        }
    }
}
