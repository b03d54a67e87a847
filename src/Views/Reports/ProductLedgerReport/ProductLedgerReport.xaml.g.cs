using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;

namespace LorroTix.Views.Reports.ProductLedgerReport {

    public partial class ProductLedgerReport : ContentPage {

        private ProductLedgerReport ProductLedgerReportForm;
        private SfButton fullScreenPopupButton;
        private SfDataGrid dataGrid;
        private SfDataPager dataPager;
        private SfPopupLayout FullScreenDialog;

        private void InitializeComponent() {
            ProductLedgerReportForm = this;
            fullScreenPopupButton = new SfButton();
            dataGrid = new SfDataGrid();
            dataPager = new SfDataPager();
            FullScreenDialog = new SfPopupLayout();

            var noRecordLabel = new Label();
            var popupView = new PopupView();
            var stackLayout = new StackLayout();
            var scrollView = new ScrollView();

            this.SetBinding(Page.TitleProperty, "PageTitle");
            NavigationPage.SetBackButtonTitle(this, "Back");

            fullScreenPopupButton.SetValue(View.MarginProperty, new Thickness(10, 10, 10, 10));
            fullScreenPopupButton.SetValue(SfButton.BackgroundColorProperty, new Color(0.250980406999588, 0.8627451062202454, 0.6980392336845398, 1));
            fullScreenPopupButton.SetBinding(SfButton.CommandProperty, "OpenFullScreenDialog");
            fullScreenPopupButton.SetBinding(SfButton.CommandParameterProperty, new Binding(".", source: FullScreenDialog));
            fullScreenPopupButton.SetValue(SfBorder.CornerRadiusProperty, new Thickness(5));
            fullScreenPopupButton.SetValue(VisualElement.HeightRequestProperty, 40d);
            fullScreenPopupButton.SetValue(SfButton.TextProperty, "Show Filter");
            fullScreenPopupButton.SetValue(SfButton.TextColorProperty, Color.White);
            stackLayout.Children.Add(fullScreenPopupButton);

            noRecordLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            noRecordLabel.SetBinding(VisualElement.IsVisibleProperty, "NoRecordExist");
            noRecordLabel.Text = "There is no data available";
            noRecordLabel.TextColor = Color.Orange;
            stackLayout.Children.Add(noRecordLabel);

            dataGrid.SetValue(SfDataGrid.AllowDiagonalScrollingProperty, false);
            dataGrid.SetValue(SfDataGrid.AllowSortingProperty, true);
            dataGrid.SetValue(SfDataGrid.AutoGenerateColumnsProperty, false);
            dataGrid.SetValue(SfDataGrid.ColumnSizerProperty, ColumnSizer.SizeToHeader);
            dataGrid.SetBinding(VisualElement.IsVisibleProperty, "RecordExist");
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: dataPager));
            dataGrid.SetValue(SfDataGrid.VerticalOverScrollModeProperty, VerticalOverScrollMode.None);

            var branchColumn = new GridTextColumn {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Branch",
                MappingName = "BranchName",
            };
            branchColumn.SetBinding(GridColumn.IsHiddenProperty, "BranchIsHide");
            branchColumn.TextAlignment = TextAlignment.Start;
            dataGrid.Columns.Add(branchColumn);

            var dateColumn = new GridTextColumn {
                DisplayBinding = new Binding("Date",
                    converter: (IValueConverter)Application.Current.Resources["UtcToLocalDateTimeConverter"],
                    stringFormat: "{0:MM-dd-yyyy}"),
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Date",
                TextAlignment = TextAlignment.Start,
            };
            dataGrid.Columns.Add(dateColumn);

            dataGrid.Columns.Add(new GridTextColumn {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Warehouse",
                MappingName = "WarehouseName",
                TextAlignment = TextAlignment.Start,
            });
            dataGrid.Columns.Add(new GridTextColumn {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Contact",
                MappingName = "ContactName",
                MaximumWidth = 700D,
                TextAlignment = TextAlignment.Start,
            });
            dataGrid.Columns.Add(new GridTextColumn {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Narration",
                MappingName = "Narration",
                MaximumWidth = 700D,
                TextAlignment = TextAlignment.Start,
            });
            dataGrid.Columns.Add(new GridTextColumn {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Batch",
                MappingName = "BatchName",
                TextAlignment = TextAlignment.Start,
            });
            dataGrid.Columns.Add(new GridTextColumn {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Serial Number",
                MappingName = "SerialNumber",
                TextAlignment = TextAlignment.Start,
            });
            dataGrid.Columns.Add(new GridTextColumn {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Quantity",
                MappingName = "QuantityAndSymbol",
                TextAlignment = TextAlignment.Start,
            });
            dataGrid.Columns.Add(new GridTextColumn {
                HeaderFontAttribute = FontAttributes.Bold,
                HeaderText = "Balance",
                MappingName = "BalanceAndSymbol",
                TextAlignment = TextAlignment.Start,
            });
            stackLayout.Children.Add(dataGrid);

            Grid.SetRow(dataPager, 0);
            dataPager.SetValue(SfDataPager.ButtonShapeProperty, ButtonShape.Circle);
            dataPager.SetValue(SfDataPager.DisplayModeProperty, PagerDisplayMode.FirstLastNumeric);
            dataPager.SetValue(VisualElement.HeightRequestProperty, 50d);
            dataPager.SetBinding(VisualElement.IsVisibleProperty, "RecordExist");
            dataPager.SetValue(SfDataPager.NumericButtonCountProperty, 20);
            dataPager.SetValue(SfDataPager.PageSizeProperty, 10);
            dataPager.SetBinding(SfDataPager.SourceProperty, "ProductLedgerReportItems");
            var pagerHeight = new OnPlatform<double> {
                Android = 50d,
                WinPhone = 70d,
                iOS = 50d,
            };
            dataPager.SetValue(VisualElement.HeightRequestProperty, (double)pagerHeight);
            stackLayout.Children.Add(dataPager);

            popupView.SetValue(PopupView.AcceptButtonTextProperty, "Apply Filter");
            popupView.SetBinding(PopupView.AcceptCommandProperty, "ShowReportCommand");
            popupView.SetValue(PopupView.AppearanceModeProperty, AppearanceMode.TwoButton);
            popupView.SetValue(PopupView.DeclineButtonTextProperty, "Cancel");

            popupView.SetValue(PopupView.HeaderTemplateProperty, CreateFilterHeaderTemplate());
            popupView.SetValue(PopupView.ContentTemplateProperty, new DataTemplate(new FilterFormTemplate { root = this }.LoadDataTemplate));

            FullScreenDialog.SetValue(SfPopupLayout.PopupViewProperty, popupView);
            stackLayout.Children.Add(FullScreenDialog);

            scrollView.Content = stackLayout;
            Content = scrollView;
        }
    }
}
