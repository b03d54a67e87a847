/*
 * Builds the refund report page in code: the filter button opens a popup whose accept runs
 * ShowReportCommand, and the grid shows only the pager's current page of
 * CustomerRefundReportItems.
 */
#pragma warning disable RG0002
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Behaviors;
using Acr.UserDialogs;
using Syncfusion.XForms.Buttons;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.PopupLayout;
namespace LorroTix.Views.Reports.CustomerRefundReport
{
    public partial class CustomerRefundReport : ContentPage
    {
        #region Controls
        private CustomerRefundReport CustomerRefundReportForm;
        private SfButton fullScreenPopupButton;
        private SfDataGrid dataGrid;
        private SfDataPager dataPager;
        private SfPopupLayout FullScreenDialog;
        #endregion

        /// <summary>
        /// FullScreenDialog and dataPager are created first because the button and grid bindings
        /// use them as sources.
        /// </summary>
        private void InitializeComponent()
        {
            CustomerRefundReportForm = this;
            FullScreenDialog = new SfPopupLayout();
            dataPager = new SfDataPager();

            SetBinding(TitleProperty, new Binding("PageTitle"));
            NavigationPage.SetBackButtonTitle(this, "Back");

            var scrollView = new ScrollView();
            var layout = new StackLayout();

            fullScreenPopupButton = new SfButton
            {
                Margin = new Thickness(10, 10, 10, 10),
                BackgroundColor = new Color(0.250980406999588, 0.8627451062202454, 0.6980392336845398, 1),
                CornerRadius = new Thickness(5),
                HeightRequest = 40,
                Text = "Show Filter",
                TextColor = Color.White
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

            dataGrid = new SfDataGrid
            {
                AllowDiagonalScrolling = false,
                AllowSorting = true,
                AutoGenerateColumns = false,
                ColumnSizer = ColumnSizer.Auto,
                VerticalOverScrollMode = VerticalOverScrollMode.None
            };
            dataGrid.SetBinding(IsVisibleProperty, new Binding("RecordExist"));
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: dataPager));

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
                HeaderText = "Customer Name",
                MappingName = "CustomerName",
                TextAlignment = TextAlignment.Start
            });

            var masterGroupColumn = new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                MappingName = "MasterGroupName",
                TextAlignment = TextAlignment.Start
            };
            masterGroupColumn.SetBinding(GridColumn.HeaderTextProperty, new Binding("MasterGroupCaption"));
            masterGroupColumn.SetBinding(GridColumn.IsHiddenProperty, new Binding("MasterGroupIsHide"));
            dataGrid.Columns.Add(masterGroupColumn);

            dataGrid.Columns.Add(new GridTextColumn
            {
                DisplayBinding = new Binding("RefundDate",
                    converter: (IValueConverter)Application.Current.Resources["UtcToLocalDateTimeConverter"],
                    stringFormat: "{0:MM-dd-yyyy}"),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Refund Date",
                TextAlignment = TextAlignment.Start
            });

            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Refund Amount",
                MappingName = "TotalAmountAndCurrencyCode",
                TextAlignment = TextAlignment.Start
            });

            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Refund Allocated",
                MappingName = "RefundAllocatedAmountAndCurrencyCode",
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
                HeaderText = "Document Number",
                MappingName = "SourceNumber",
                TextAlignment = TextAlignment.Start
            });

            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Allocated Amount",
                MappingName = "AllocatedAmountAndCurrencyCode",
                TextAlignment = TextAlignment.Start
            });

            dataGrid.Columns.Add(new GridTextColumn
            {
                DisplayBinding = new Binding("Status",
                    converter: (IValueConverter)Application.Current.Resources["EnumDescriptionConverter"]),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Status",
                TextAlignment = TextAlignment.Center
            });
            layout.Children.Add(dataGrid);

            Grid.SetRow(dataPager, 0);
            dataPager.ButtonShape = ButtonShape.Circle;
            dataPager.DisplayMode = PagerDisplayMode.FirstLastNumeric;
            dataPager.NumericButtonCount = 20;
            dataPager.PageSize = 10;
            dataPager.HeightRequest = new OnPlatform<double> { Android = 50, WinPhone = 70, iOS = 50 };
            dataPager.SetBinding(IsVisibleProperty, new Binding("RecordExist"));
            dataPager.SetBinding(SfDataPager.SourceProperty, new Binding("CustomerRefundReportItems"));
            layout.Children.Add(dataPager);

            var popupView = new PopupView
            {
                AcceptButtonText = "Apply Filter",
                AppearanceMode = AppearanceMode.TwoButton,
                DeclineButtonText = "Cancel"
            };
            popupView.SetBinding(PopupView.AcceptCommandProperty, new Binding("ShowReportCommand"));

            popupView.HeaderTemplate = CreateFilterHeaderTemplate();
            popupView.ContentTemplate = new DataTemplate(LoadFilterTemplate);

            FullScreenDialog.PopupView = popupView;
            layout.Children.Add(FullScreenDialog);

            scrollView.Content = layout;
            Content = scrollView;
        }
    }
}
