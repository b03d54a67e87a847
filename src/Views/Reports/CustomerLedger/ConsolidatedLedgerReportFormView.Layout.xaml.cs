/*
 * Builds the ledger report page in code: a filter popup that runs ShowReportCommand, and a grid
 * showing ten rows per page.
 */
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.CustomerLedger
{
    public partial class ConsolidatedLedgerReportFormView : ContentPage
    {
        /// <summary>
        /// The grid binds to the pager's PagedSource, so the pager must be created before the
        /// grid's binding.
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
