/*
 * Builds the report page in code: the button hands the filter popup to OpenFullScreenDialog, Apply
 * runs ShowReportCommand, and the pager splits InventoryDetailReportItems into ten-row pages for
 * the grid.
 */
using System;
using System.Collections.Generic;
using LorroTix.Models.Reports;
using LorroTix.ViewModels;
using LorroTix.ViewModels.Reports;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace LorroTix.Views
{
    public partial class InventoryDetailReportFormView : ContentPage
    {
        private SfButton fullScreenPopupButton;
        private SfDataGrid dataGrid;
        /// <summary>
        /// The grid binds to this pager's PagedSource rather than to the view model, so it shows
        /// only the current page.
        /// </summary>
        private SfDataPager dataPager;
        private SfPopupLayout FullScreenDialog;

        private void InitializeComponent()
        {
            fullScreenPopupButton = new SfButton();
            dataGrid = new SfDataGrid();
            dataPager = new SfDataPager();
            FullScreenDialog = new SfPopupLayout();

            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "Back");
            SetBinding(TitleProperty, new Xamarin.Forms.Binding("PageTitle"));

            fullScreenPopupButton.Text = "Show Filter";
            fullScreenPopupButton.CornerRadius = new Xamarin.Forms.Thickness(5d);
            fullScreenPopupButton.BackgroundColor = Xamarin.Forms.Color.FromHex("#40DCB2");
            fullScreenPopupButton.Margin = new Xamarin.Forms.Thickness(10d, 10d, 10d, 10d);
            fullScreenPopupButton.TextColor = Xamarin.Forms.Color.White;
            fullScreenPopupButton.HeightRequest = 40d;
            fullScreenPopupButton.SetBinding(SfButton.CommandProperty, new Xamarin.Forms.Binding("OpenFullScreenDialog"));
            fullScreenPopupButton.SetBinding(SfButton.CommandParameterProperty, new Xamarin.Forms.Binding(".", source: FullScreenDialog));

            Xamarin.Forms.Label noDataLabel = new Xamarin.Forms.Label
            {
                HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                Text = "There is no data available",
                TextColor = Xamarin.Forms.Color.Orange
            };
            noDataLabel.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("NoRecordExist"));

            dataGrid.AutoGenerateColumns = false;
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Xamarin.Forms.Binding("PagedSource", source: dataPager));
            dataGrid.AllowSorting = true;
            dataGrid.ColumnSizer = ColumnSizer.Star;
            dataGrid.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("RecordExist"));
            dataGrid.AllowDiagonalScrolling = false;
            dataGrid.VerticalOverScrollMode = VerticalOverScrollMode.None;

            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Code",
                MappingName = "Code",
                TextAlignment = Xamarin.Forms.TextAlignment.Start,
                HeaderFontAttribute = Xamarin.Forms.FontAttributes.Bold
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Product",
                MappingName = "ProductName",
                TextAlignment = Xamarin.Forms.TextAlignment.Start,
                HeaderFontAttribute = Xamarin.Forms.FontAttributes.Bold
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Category",
                MappingName = "ProductCategoryName",
                TextAlignment = Xamarin.Forms.TextAlignment.Start,
                HeaderFontAttribute = Xamarin.Forms.FontAttributes.Bold
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Warehouse",
                MappingName = "WarehouseName",
                TextAlignment = Xamarin.Forms.TextAlignment.Start,
                HeaderFontAttribute = Xamarin.Forms.FontAttributes.Bold
            });
            dataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Quantity",
                DisplayBinding = new Xamarin.Forms.Binding("QtyAndSymbol", converter: (Xamarin.Forms.IValueConverter)Xamarin.Forms.Application.Current.Resources["DecimalConverter"]),
                TextAlignment = Xamarin.Forms.TextAlignment.End,
                HeaderFontAttribute = Xamarin.Forms.FontAttributes.Bold
            });

            Xamarin.Forms.Grid.SetRow(dataPager, 0);
            dataPager.PageSize = 10;
            dataPager.NumericButtonCount = 20;
            dataPager.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("RecordExist"));
            dataPager.DisplayMode = PagerDisplayMode.FirstLastNumeric;
            dataPager.ButtonShape = ButtonShape.Circle;
            dataPager.SetBinding(SfDataPager.SourceProperty, new Xamarin.Forms.Binding("InventoryDetailReportItems"));
            dataPager.HeightRequest = Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android ? 50d : 70d;

            PopupView popupView = new PopupView
            {
                AppearanceMode = AppearanceMode.TwoButton,
                DeclineButtonText = "Cancel",
                AcceptButtonText = "Apply Filter",
                HeaderTemplate = CreateFilterHeaderTemplate(),
                ContentTemplate = new Xamarin.Forms.DataTemplate(new ReportFormTemplate { root = this }.LoadDataTemplate)
            };
            popupView.SetBinding(PopupView.AcceptCommandProperty, new Xamarin.Forms.Binding("ShowReportCommand"));
            FullScreenDialog.PopupView = popupView;

            Xamarin.Forms.StackLayout layout = new Xamarin.Forms.StackLayout();
            layout.Children.Add(fullScreenPopupButton);
            layout.Children.Add(noDataLabel);
            layout.Children.Add(dataGrid);
            layout.Children.Add(dataPager);
            layout.Children.Add(FullScreenDialog);

            Content = new Xamarin.Forms.ScrollView { Content = layout };
        }
    }
}
