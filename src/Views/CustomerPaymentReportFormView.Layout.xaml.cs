/*
 * Builds the payment report page in code: a filter popup button, a sortable grid, and a pager that
 * splits the view model's items into ten-row pages.
 */
using LorroTix.ViewModels;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	public partial class CustomerPaymentReportFormView : ContentPage
	{
		/// <summary>
		/// The grid shows the pager's PagedSource rather than the view model's list, so rows appear
		/// only once the pager's Source binding resolves.
		/// </summary>
		private void InitializeComponent()
		{
			CustomerPaymentReportForm = this;
			fullScreenPopupButton = new SfButton();
			dataGrid = new SfDataGrid();
			dataPager = new SfDataPager();
			FullScreenDialog = new SfPopupLayout();

			var scrollView = new ScrollView();
			var contentLayout = new StackLayout();

			this.SetBinding(Page.TitleProperty, "PageTitle");
			NavigationPage.SetBackButtonTitle(this, "Back");

			fullScreenPopupButton.Margin = new Thickness(10);
			fullScreenPopupButton.BackgroundColor = Color.FromHex("#40DCB2");
			fullScreenPopupButton.SetBinding(SfButton.CommandProperty, "OpenFullScreenDialog");
			fullScreenPopupButton.SetBinding(SfButton.CommandParameterProperty, new Binding(".", source: FullScreenDialog));
			fullScreenPopupButton.CornerRadius = new Thickness(5);
			fullScreenPopupButton.HeightRequest = 40;
			fullScreenPopupButton.Text = "Show Filter";
			fullScreenPopupButton.TextColor = Color.White;
			contentLayout.Children.Add(fullScreenPopupButton);

			var noRecordLabel = new Label
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = "There is no data available",
				TextColor = Color.Orange
			};
			noRecordLabel.SetBinding(VisualElement.IsVisibleProperty, "NoRecordExist");
			contentLayout.Children.Add(noRecordLabel);

			dataGrid.AllowDiagonalScrolling = false;
			dataGrid.AllowSorting = true;
			dataGrid.AutoGenerateColumns = false;
			dataGrid.ColumnSizer = ColumnSizer.SizeToHeader;
			dataGrid.SetBinding(VisualElement.IsVisibleProperty, "RecordExist");
			dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: dataPager));
			dataGrid.VerticalOverScrollMode = VerticalOverScrollMode.None;

			dataGrid.Columns.Add(new GridTextColumn
			{
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Customer Code",
				MappingName = "CustomerCode",
				TextAlignment = TextAlignment.Start
			});

			dataGrid.Columns.Add(new GridTextColumn
			{
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Customer Name",
				MappingName = "CustomerName",
				TextAlignment = TextAlignment.Start
			});

			var branchColumn = new GridTextColumn
			{
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Branch",
				MappingName = "BranchName",
				TextAlignment = TextAlignment.Start
			};
			branchColumn.SetBinding(GridColumn.IsHiddenProperty, "BranchIsHide");
			dataGrid.Columns.Add(branchColumn);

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
				DisplayBinding = new Binding("PaymentDate", converter: GetConverter("UtcToLocalDateTimeConverter"), stringFormat: "{0:MM-dd-yyyy}"),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Payment Date",
				TextAlignment = TextAlignment.Start
			});

			dataGrid.Columns.Add(new GridTextColumn
			{
				DisplayBinding = new Binding("TotalAmountAndCurrencyCode", converter: GetConverter("DecimalConverter"), stringFormat: "{0:#,#0.00}"),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Payment Amount",
				TextAlignment = TextAlignment.End
			});

			dataGrid.Columns.Add(new GridTextColumn
			{
				DisplayBinding = new Binding("PaymentAllocatedAmounAndCurrencyCode", converter: GetConverter("DecimalConverter"), stringFormat: "{0:#,#0.00}"),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Payment Allocated",
				TextAlignment = TextAlignment.End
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
				DisplayBinding = new Binding("AllocatedAmount", converter: GetConverter("DecimalConverter"), stringFormat: "{0:#,#0.00}"),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Allocated Amount",
				TextAlignment = TextAlignment.End
			});

			dataGrid.Columns.Add(new GridTextColumn
			{
				DisplayBinding = new Binding("Status", converter: GetConverter("EnumDescriptionConverter")),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Status",
				TextAlignment = TextAlignment.Center
			});

			contentLayout.Children.Add(dataGrid);

			Grid.SetRow(dataPager, 0);
			dataPager.ButtonShape = Syncfusion.SfDataGrid.XForms.DataPager.ButtonShape.Circle;
			dataPager.DisplayMode = PagerDisplayMode.FirstLastNumeric;
			dataPager.NumericButtonCount = 20;
			dataPager.PageSize = 10;
			dataPager.SetBinding(SfDataPager.SourceProperty, "CustomerPaymentReportItems");
			dataPager.HeightRequest = new OnPlatform<double> { Android = 50d, WinPhone = 70d, iOS = 50d };
			contentLayout.Children.Add(dataPager);

			var filterPopupView = new PopupView
			{
				AcceptButtonText = "Apply Filter",
				AppearanceMode = AppearanceMode.TwoButton,
				DeclineButtonText = "Cancel"
			};
			filterPopupView.SetBinding(PopupView.AcceptCommandProperty, "ShowReportCommand");

			filterPopupView.HeaderTemplate = CreateFilterHeaderTemplate();
			filterPopupView.ContentTemplate = new DataTemplate(LoadFilterTemplate);

			FullScreenDialog.PopupView = filterPopupView;
			contentLayout.Children.Add(FullScreenDialog);

			scrollView.Content = contentLayout;
			Content = scrollView;
		}

		private static IValueConverter GetConverter(string key)
		{
			// Each key must already be registered in the application resources before this page is
			// built.
			return (IValueConverter)Application.Current.Resources[key];
		}
	}
}
