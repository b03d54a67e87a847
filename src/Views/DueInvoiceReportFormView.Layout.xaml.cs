/*
 * Builds the report page in code: a filter popup, and a grid paged from the bound invoice items.
 */
using LorroTix.Behaviors;

using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class DueInvoiceReportFormView : ContentPage
    {
        /// <summary>
        /// The grid binds to the pager's PagedSource, so it shows ten DueInvoiceReportItems rows
        /// per page.
        /// </summary>
        private void InitializeComponent()
        {
            DueInvoiceReportForm = this;

            this.SetBinding(TitleProperty, "PageTitle");
            NavigationPage.SetBackButtonTitle(this, "Back");

            FullScreenDialog = new SfPopupLayout();

            fullScreenPopupButton = new SfButton
            {
                Margin = new Thickness(10, 10, 10, 10),
                BackgroundColor = Color.FromHex("#40DCB2"),
                CornerRadius = new Thickness(5),
                HeightRequest = 40,
                Text = "Show Filter",
                TextColor = Color.White
            };
            fullScreenPopupButton.SetBinding(SfButton.CommandProperty, "OpenFullScreenDialog");
            fullScreenPopupButton.SetBinding(SfButton.CommandParameterProperty, new Binding(".", source: FullScreenDialog));

            var noRecordLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "There is no data available",
                TextColor = Color.Orange
            };
            noRecordLabel.SetBinding(IsVisibleProperty, "NoRecordExist");

            var dateConverter = (IValueConverter)Application.Current.Resources["UtcToLocalDateTimeConverter"];
            var decimalConverter = (IValueConverter)Application.Current.Resources["DecimalConverter"];
            var enumDescriptionConverter = (IValueConverter)Application.Current.Resources["EnumDescriptionConverter"];

            dataPager = new SfDataPager
            {
                ButtonShape = ButtonShape.Circle,
                DisplayMode = PagerDisplayMode.FirstLastNumeric,
                HeightRequest = 50,
                NumericButtonCount = 20,
                PageSize = 10
            };
            Grid.SetRow(dataPager, 0);
            dataPager.SetBinding(IsVisibleProperty, "RecordExist");
            dataPager.SetBinding(SfDataPager.SourceProperty, "DueInvoiceReportItems");
            var pagerHeight = new OnPlatform<double> { Android = 50, WinPhone = 70, iOS = 50 };
            dataPager.HeightRequest = pagerHeight;

            dataGrid = new SfDataGrid
            {
                AllowDiagonalScrolling = false,
                AllowSorting = true,
                AutoGenerateColumns = false,
                ColumnSizer = ColumnSizer.Auto,
                VerticalOverScrollMode = VerticalOverScrollMode.None
            };
            dataGrid.SetBinding(IsVisibleProperty, "RecordExist");
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: dataPager));

            var branchColumn = new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Branch",
                MappingName = "BranchName",
                TextAlignment = TextAlignment.Start
            };
            branchColumn.SetBinding(GridColumn.IsHiddenProperty, "BranchIsHide");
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

            var masterGroupColumn = new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                MappingName = "MasterGroupName",
                TextAlignment = TextAlignment.Start
            };
            masterGroupColumn.SetBinding(GridColumn.HeaderTextProperty, "MasterGroupCaption");
            masterGroupColumn.SetBinding(GridColumn.IsHiddenProperty, "MasterGroupIsHide");
            dataGrid.Columns.Add(masterGroupColumn);

            dataGrid.Columns.Add(new GridTextColumn
            {
                DisplayBinding = new Binding("Date", converter: dateConverter, stringFormat: "{0:MM-dd-yyyy}"),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Date",
                TextAlignment = TextAlignment.Start
            });

            dataGrid.Columns.Add(new GridTextColumn
            {
                DisplayBinding = new Binding("DueDate", converter: dateConverter, stringFormat: "{0:MM-dd-yyyy}"),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Due Date",
                TextAlignment = TextAlignment.Start
            });

            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Passed Days",
                MappingName = "PassedDays",
                TextAlignment = TextAlignment.End
            });

            dataGrid.Columns.Add(new GridTextColumn
            {
                DisplayBinding = new Binding("NetAmountAndCurrencyCode", stringFormat: "{0:#,#0.00}"),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Invoice Amount",
                TextAlignment = TextAlignment.End
            });

            dataGrid.Columns.Add(new GridTextColumn
            {
                DisplayBinding = new Binding("Status", converter: enumDescriptionConverter),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Status",
                TextAlignment = TextAlignment.Center
            });

            dataGrid.Columns.Add(new GridTextColumn
            {
                DisplayBinding = new Binding("PaidAmountAndCurrencyCode", converter: decimalConverter, stringFormat: "{0:#,#0.00}"),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Paid Amount",
                TextAlignment = TextAlignment.End
            });

            dataGrid.Columns.Add(new GridTextColumn
            {
                ColumnSizer = ColumnSizer.Auto,
                DisplayBinding = new Binding("BalanceAndCurrencyCode", converter: decimalConverter, stringFormat: "{0:#,#0.00}"),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Balance",
                TextAlignment = TextAlignment.End
            });

            dataGrid.Columns.Add(new GridTextColumn
            {
                DisplayBinding = new Binding("LastPaidDate", converter: dateConverter, stringFormat: "{0:MM-dd-yyyy}"),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Last Paid Date",
                TextAlignment = TextAlignment.Start
            });

            var popupView = new PopupView
            {
                AcceptButtonText = "Apply Filter",
                AppearanceMode = AppearanceMode.TwoButton,
                DeclineButtonText = "Cancel",
                HeaderTemplate = CreateFilterHeaderTemplate(),
                ContentTemplate = new DataTemplate(LoadFormTemplate)
            };
            popupView.SetBinding(PopupView.AcceptCommandProperty, "ShowReportCommand");
            FullScreenDialog.PopupView = popupView;

            var stackLayout = new StackLayout();
            stackLayout.Children.Add(fullScreenPopupButton);
            stackLayout.Children.Add(noRecordLabel);
            stackLayout.Children.Add(dataGrid);
            stackLayout.Children.Add(dataPager);
            stackLayout.Children.Add(FullScreenDialog);

            Content = new ScrollView { Content = stackLayout };
        }
    }
}
