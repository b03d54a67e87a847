/*
 * Builds the expense report page in code. A button opens a full-screen filter popup, whose Apply
 * button runs ShowReportCommand. A grid shows the paged ExpenseDetailReportItems, and RecordExist
 * and NoRecordExist switch the grid, the pager and the empty-data label on and off.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using LorroTix.ViewModels;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class ExpenseDetailReportFormView : ContentPage
    {
        #region PROERTIES
        private ExpenseDetailReportFormView ExpenseDetailReportForm;
        private SfButton fullScreenPopupButton;
        private SfDataGrid dataGrid;
        private SfDataPager dataPager;
        private SfPopupLayout FullScreenDialog;
        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// The grid reads the pager's PagedSource instead of the list itself, so it shows ten rows
        /// at a time.
        /// </summary>
        private void InitializeComponent()
        {
            ExpenseDetailReportForm = this;
            NavigationPage.SetBackButtonTitle(this, "Back");
            this.SetBinding(Page.TitleProperty, "PageTitle");

            FullScreenDialog = new SfPopupLayout();
            dataPager = new SfDataPager();

            fullScreenPopupButton = new SfButton
            {
                Text = "Show Filter",
                CornerRadius = new Thickness(5),
                BackgroundColor = Color.FromHex("#40DCB2"),
                Margin = new Thickness(10, 10, 10, 10),
                TextColor = Color.White,
                HeightRequest = 40
            };
            fullScreenPopupButton.SetBinding(SfButton.CommandProperty, "OpenFullScreenDialog");
            fullScreenPopupButton.SetBinding(SfButton.CommandParameterProperty, new Binding(".", source: FullScreenDialog));

            var noRecordLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "There is no data available",
                TextColor = Color.Orange
            };
            noRecordLabel.SetBinding(VisualElement.IsVisibleProperty, "NoRecordExist");

            dataGrid = new SfDataGrid
            {
                AutoGenerateColumns = false,
                AllowSorting = true,
                ColumnSizer = ColumnSizer.Star,
                AllowDiagonalScrolling = false,
                VerticalOverScrollMode = VerticalOverScrollMode.None
            };
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: dataPager));
            dataGrid.SetBinding(VisualElement.IsVisibleProperty, "RecordExist");

            var dateColumn = new GridTextColumn
            {
                HeaderText = "Date",
                DisplayBinding = new Binding("Date",
                    converter: (IValueConverter)Application.Current.Resources["UtcToLocalDateTimeConverter"],
                    stringFormat: "{0:MM-dd-yyyy}"),
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(dateColumn);

            var numberColumn = new GridTextColumn
            {
                HeaderText = "Number",
                MappingName = "ExpenseNumber",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(numberColumn);

            var branchColumn = new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Branch",
                MappingName = "BranchName",
                TextAlignment = TextAlignment.Start
            };
            branchColumn.SetBinding(GridColumn.IsHiddenProperty, "BranchIsHide");
            dataGrid.Columns.Add(branchColumn);

            var contactColumn = new GridTextColumn
            {
                HeaderText = "Contact",
                MappingName = "ContactName",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(contactColumn);

            var paidByColumn = new GridTextColumn
            {
                HeaderText = "Paid By",
                MappingName = "AccountName",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(paidByColumn);

            var expenseColumn = new GridTextColumn
            {
                HeaderText = "Expense",
                MappingName = "ExpenseAccountName",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(expenseColumn);

            var masterGroupColumn = new GridTextColumn
            {
                MappingName = "MasterGroupName",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            };
            masterGroupColumn.SetBinding(GridColumn.HeaderTextProperty, "MasterGroupCaption");
            masterGroupColumn.SetBinding(GridColumn.IsHiddenProperty, "MasterGroupIsHide");
            dataGrid.Columns.Add(masterGroupColumn);

            var descriptionColumn = new GridTextColumn
            {
                MappingName = "Description",
                HeaderText = "Description",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(descriptionColumn);

            var grossAmountColumn = new GridTextColumn
            {
                HeaderText = "Gross Amount",
                DisplayBinding = new Binding("GrossAmount", stringFormat: "{0:#,#0.00}"),
                TextAlignment = TextAlignment.End,
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(grossAmountColumn);

            var taxColumn = new GridTextColumn
            {
                HeaderText = "Tax",
                MappingName = "TaxWithAbbreviation",
                TextAlignment = TextAlignment.End,
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(taxColumn);

            var detailGroupAColumn = new GridTextColumn
            {
                MappingName = "DetailGroupAList",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            };
            detailGroupAColumn.SetBinding(GridColumn.HeaderTextProperty, "DetailGroupACaption");
            detailGroupAColumn.SetBinding(GridColumn.IsHiddenProperty, "DetailGroupAIsHide");
            dataGrid.Columns.Add(detailGroupAColumn);

            var detailGroupBColumn = new GridTextColumn
            {
                MappingName = "DetailGroupBList",
                TextAlignment = TextAlignment.Start,
                HeaderFontAttribute = FontAttributes.Bold
            };
            detailGroupBColumn.SetBinding(GridColumn.HeaderTextProperty, "DetailGroupBCaption");
            detailGroupBColumn.SetBinding(GridColumn.IsHiddenProperty, "DetailGroupBIsHide");
            dataGrid.Columns.Add(detailGroupBColumn);

            var netAmountColumn = new GridTextColumn
            {
                HeaderText = "Net Amount",
                DisplayBinding = new Binding("NetAmountAndCurrencyCode", stringFormat: "{0:#,#0.00}"),
                TextAlignment = TextAlignment.End,
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(netAmountColumn);

            var statusColumn = new GridTextColumn
            {
                HeaderText = "Status",
                MappingName = "Status",
                TextAlignment = TextAlignment.Center,
                HeaderFontAttribute = FontAttributes.Bold
            };
            dataGrid.Columns.Add(statusColumn);

            Grid.SetRow(dataPager, 0);
            dataPager.PageSize = 10;
            dataPager.HeightRequest = 50;
            dataPager.NumericButtonCount = 20;
            dataPager.SetBinding(VisualElement.IsVisibleProperty, "RecordExist");
            dataPager.DisplayMode = PagerDisplayMode.FirstLastNumeric;
            dataPager.ButtonShape = ButtonShape.Circle;
            dataPager.SetBinding(SfDataPager.SourceProperty, "ExpenseDetailReportItems");
            dataPager.HeightRequest = new OnPlatform<double> { iOS = 50, Android = 50, WinPhone = 70 };

            var popupView = new PopupView
            {
                AppearanceMode = AppearanceMode.TwoButton,
                DeclineButtonText = "Cancel",
                AcceptButtonText = "Apply Filter",
                HeaderTemplate = CreateFilterHeaderTemplate(),
                ContentTemplate = new DataTemplate(CreateFilterFormContent)
            };
            popupView.SetBinding(PopupView.AcceptCommandProperty, "ShowReportCommand");
            FullScreenDialog.PopupView = popupView;

            var layout = new StackLayout();
            layout.Children.Add(fullScreenPopupButton);
            layout.Children.Add(noRecordLabel);
            layout.Children.Add(dataGrid);
            layout.Children.Add(dataPager);
            layout.Children.Add(FullScreenDialog);

            Content = new ScrollView { Content = layout };
        }

        void DetectLayoutType()
        {
            var screenHeight = (int)Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Height;

            // The height is cast to an int before the test: a height of 720 gives CompressedState,
            // and 800 gives NonCompressedState.
            if (screenHeight < 800)
            {
                VisualStateManager.GoToState(ExpenseDetailReportForm, "CompressedState");
            }
            else
            {
                VisualStateManager.GoToState(ExpenseDetailReportForm, "NonCompressedState");
            }
        }

        #endregion


    }
}
