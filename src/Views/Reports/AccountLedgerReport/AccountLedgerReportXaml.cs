/*
 * Builds the ledger report page in code: a filter button and popup, and a grid showing ten-row
 * pages from the pager.
 */
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;

namespace LorroTix.Views.Reports.AccountLedgerReport
{
    public partial class AccountLedgerReport : ContentPage
    {
        private AccountLedgerReport AccountLedgerReportForm;
        private SfButton fullScreenPopupButton;
        private SfDataGrid dataGrid;
        private SfDataPager dataPager;
        /// <summary>
        /// Passed as the button's command parameter, so OpenFullScreenDialog receives this popup.
        /// </summary>
        private SfPopupLayout FullScreenDialog;

        private void InitializeComponent()
        {
            var scrollView = new ScrollView();
            var stackLayout = new StackLayout();

            AccountLedgerReportForm = this;
            StyleId = "AccountLedgerReportForm";
            FullScreenDialog = new SfPopupLayout { StyleId = "FullScreenDialog" };
            fullScreenPopupButton = new SfButton { StyleId = "fullScreenPopupButton" };
            dataGrid = new SfDataGrid { StyleId = "dataGrid" };
            dataPager = new SfDataPager { StyleId = "dataPager" };

            this.SetBinding(Page.TitleProperty, "PageTitle");
            NavigationPage.SetBackButtonTitle(this, "Back");

            fullScreenPopupButton.Margin = new Thickness(10, 10, 10, 10);
            fullScreenPopupButton.BackgroundColor = Color.FromRgb(64, 220, 178);
            fullScreenPopupButton.SetBinding(SfButton.CommandProperty, "OpenFullScreenDialog");
            fullScreenPopupButton.SetBinding(SfButton.CommandParameterProperty, new Binding(".", source: FullScreenDialog));
            fullScreenPopupButton.CornerRadius = new Thickness(5);
            fullScreenPopupButton.HeightRequest = 40;
            fullScreenPopupButton.Text = "Show Filter";
            fullScreenPopupButton.TextColor = Color.White;
            stackLayout.Children.Add(fullScreenPopupButton);

            var noDataLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "There is no data available",
                TextColor = Color.Orange
            };
            noDataLabel.SetBinding(VisualElement.IsVisibleProperty, "NoRecordExist");
            stackLayout.Children.Add(noDataLabel);

            dataGrid.AllowDiagonalScrolling = false;
            dataGrid.AllowSorting = true;
            dataGrid.AutoGenerateColumns = false;
            dataGrid.ColumnSizer = ColumnSizer.Star;
            dataGrid.SetBinding(VisualElement.IsVisibleProperty, "RecordExist");
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: dataPager));
            dataGrid.VerticalOverScrollMode = VerticalOverScrollMode.None;

            var dateColumn = new GridTextColumn
            {
                DisplayBinding = new Binding(
                    "Date",
                    converter: (IValueConverter)Application.Current.Resources["UtcToLocalDateTimeConverter"],
                    stringFormat: "{0:MM-dd-yyyy}"),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Date",
                TextAlignment = Xamarin.Forms.TextAlignment.Start
            };
            dataGrid.Columns.Add(dateColumn);

            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Contact",
                MappingName = "ContactName",
                TextAlignment = Xamarin.Forms.TextAlignment.Start
            });

            var branchColumn = new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Branch",
                MappingName = "BranchName",
                TextAlignment = Xamarin.Forms.TextAlignment.Start
            };
            branchColumn.SetBinding(GridColumn.IsHiddenProperty, "BranchIsHide");
            dataGrid.Columns.Add(branchColumn);

            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Reference",
                MappingName = "Reference",
                TextAlignment = Xamarin.Forms.TextAlignment.Start
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Narration",
                MappingName = "Narration",
                TextAlignment = Xamarin.Forms.TextAlignment.Start
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Debit(Rs)",
                MappingName = "RoundDebit",
                TextAlignment = Xamarin.Forms.TextAlignment.Start
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Credit(Rs)",
                MappingName = "RoundCredit",
                TextAlignment = Xamarin.Forms.TextAlignment.Start
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Balance",
                MappingName = "Balance",
                TextAlignment = Xamarin.Forms.TextAlignment.Start
            });
            stackLayout.Children.Add(dataGrid);

            Grid.SetRow(dataPager, 0);
            dataPager.ButtonShape = ButtonShape.Circle;
            dataPager.DisplayMode = PagerDisplayMode.FirstLastNumeric;
            dataPager.HeightRequest = 50;
            dataPager.SetBinding(VisualElement.IsVisibleProperty, "RecordExist");
            dataPager.NumericButtonCount = 20;
            dataPager.PageSize = 10;
            dataPager.SetBinding(SfDataPager.SourceProperty, "AccountLedgerReportItems");
            dataPager.HeightRequest = (double)new OnPlatform<double> { Android = 50, WinPhone = 70, iOS = 50 };
            stackLayout.Children.Add(dataPager);

            var popupView = new PopupView
            {
                AcceptButtonText = "Apply Filter",
                AppearanceMode = AppearanceMode.TwoButton,
                DeclineButtonText = "Cancel"
            };
            popupView.SetBinding(PopupView.AcceptCommandProperty, "ShowReportCommand");
            popupView.HeaderTemplate = new DataTemplate(LoadFilterHeader);
            popupView.ContentTemplate = new DataTemplate(LoadFilterTemplate);
            FullScreenDialog.PopupView = popupView;
            stackLayout.Children.Add(FullScreenDialog);

            scrollView.Content = stackLayout;
            Content = scrollView;
        }
    }
}
