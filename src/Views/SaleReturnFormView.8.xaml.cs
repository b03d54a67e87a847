/*
 * Code-behind for a sale-return page. The constructor sets a new-mode SaleReturnFormViewModel as
 * the binding context and resolves a file picker from the container. AppendButton_Clicked builds
 * click handlers that copy a chosen cart line's product, batch, discount and rate into the view
 * model's working line and return the page to new mode. Two helpers build DataTemplates for a
 * confirmation popup. The popup's title, out-of-stock grid and message text are bound by property
 * name to the page's view model.
 */
using Autofac;
using Lorveza.Xam.Mobile.Behaviors;
using Lorveza.Xam.Mobile.Client;
using LorroTix.Common.Constants;
using LorroTix.Common.Extensions;
using LorroTix.Common.Utils;
using LorroTix.Enums;
using LorroTix.Interfaces.Services.Domains;
using LorroTix.Interfaces.Services.Pages;
using LorroTix.Models;
using LorroTix.Models.Domains;
using LorroTix.Models.Domains.Sales;
using LorroTix.ViewModels;
using System;
using Syncfusion.SfDataGrid.XForms;
using System.ComponentModel.DataAnnotations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnFormView : ContentPage
    {

        #region Fields

        private IFilePicker _filePicker;

        #endregion

        #region Constructors

        public SaleReturnFormView()
        {
            // The context is assigned before InitializeComponent, so elements created from the
            // XAML inherit it as they are added.
            this.BindingContext = new SaleReturnFormViewModel(Constant.PageMode.New, Constant.Page.SaleReturn);
            InitializeComponent();
            // An empty title hides the back-button text on pages pushed on top of this one.
            NavigationPage.SetBackButtonTitle(this, "");
            _filePicker = IoC.Container.Resolve<IFilePicker>();

        }

        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModelLocator.RestorePageBackButtonAction(this);
        }

        #region Event Handlers
        void picker_productName_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private async void HandlePicFileSelected(object sender, EventArgs e)
        {
            try
            {
                // Picking
                var results = await _filePicker.PickPhotoAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each call returns a new delegate that captures its own line and manual value, so several
        /// buttons can each carry a different cart line.
        /// </summary>
        private EventHandler AppendButton_Clicked(SaleCartLineModel line, int manual)
        {
            return delegate
            {
                var viewModel = (SaleReturnFormViewModel)BindingContext;
                // The manual flag is stored on the view model as given.
                viewModel.ManualReturn = manual;
                viewModel.Line.Product = line.Product;
                viewModel.Line.Batch = line.Batch;
                // The return quantity always starts at zero, whatever quantity the source line
                // had.
                viewModel.Line.Quantity = "0";
                viewModel.Line.DiscountRate = line.DiscountRate;
                // Tax is the rate times the source line's quantity over 100; for example, a rate
                // of 50 and a quantity of 4 give 2.
                viewModel.Line.Tax = line.Rate * line.Quantity / 100;
                viewModel.Line.Rate = line.Rate;
                // The copied batch is also kept as the view model's default batch.
                viewModel.DefaultBatch = viewModel.Line.Batch;
                viewModel.PageMode = Constant.PageMode.New;
            };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Bold title label bound to ConfirmationPopupTitle, wrapped in a stack padded 20 on the
        /// left and 10 on top.
        /// </summary>
        private DataTemplate CreateConfirmationPopupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var title = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 19,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Black
                };
                title.SetBinding(Label.TextProperty, "ConfirmationPopupTitle");

                var header = new StackLayout
                {
                    Padding = new Thickness(20, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                header.Children.Add(title);
                return header;
            });
        }

        private DataTemplate CreateConfirmationPopupContentTemplate()
        {
            // The grid and the label sit side by side in one horizontal stack; separate flags bind
            // their visibility, so the popup can show either one or both.
            return new DataTemplate(() =>
            {
                var stack = new StackLayout
                {
                    StyleId = "stack",
                    Padding = new Thickness(20, 10, 5, 5),
                    BackgroundColor = Color.White,
                    Orientation = StackOrientation.Horizontal
                };

                var dataGrid = new SfDataGrid
                {
                    StyleId = "dataGrid",
                    AutoGenerateColumns = false,
                    ColumnSizer = ColumnSizer.Star
                };
                dataGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupGrid");
                dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, "OutOfStockItems");
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Product Name", MappingName = "ProductName" });
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Warehouse Name", MappingName = "WarehouseName" });
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Batch Number", MappingName = "BatchNumber" });
                dataGrid.Columns.Add(new GridTextColumn { HeaderText = "Serial Number", MappingName = "SerialNumber" });
                // The Message column is added without header text.
                dataGrid.Columns.Add(new GridTextColumn { MappingName = "Message" });
                stack.Children.Add(dataGrid);

                var content = new Label
                {
                    BackgroundColor = Color.White,
                    FontSize = 16,
                    TextColor = Color.Gray
                };
                content.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupContent");
                content.SetBinding(Label.TextProperty, "ConfirmationPopupContent");
                stack.Children.Add(content);

                return stack;
            });
        }

        #endregion
    }
}
