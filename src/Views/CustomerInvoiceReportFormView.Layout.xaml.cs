/*
 * Builds the invoice report page in code: a filter button, a no-data label, a sortable data grid,
 * a pager and a filter popup, stacked inside a scroll view. Almost everything gets its data
 * through bindings to the page's BindingContext, so nothing shows values until a view model with
 * these property names is set. The pager takes the whole item collection, and the grid shows only
 * the pager's current page. The filter button hands the popup layout to the view model's command,
 * and the popup's accept button runs the report command.
 */
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class CustomerInvoiceReportFormView : ContentPage
    {
		/// <summary>
		/// These fields are filled at the end of InitializeComponent; before that call they are
		/// null.
		/// </summary>
		private CustomerInvoiceReportFormView CustomerInvoiceReportForm;
		private SfButton fullScreenPopupButton;
		private SfDataGrid dataGrid;
		private SfDataPager dataPager;
		private SfPopupLayout FullScreenDialog;

		private void InitializeComponent ()
		{
			var scrollView = new ScrollView();
			var stackLayout = new StackLayout();

			this.SetBinding(Page.TitleProperty, "PageTitle");
			NavigationPage.SetBackButtonTitle(this, "Back");

			var filterButton = new SfButton
			{
				Margin = new Thickness(10d, 10d, 10d, 10d),
				BackgroundColor = Color.FromRgb(64, 220, 178),
				CornerRadius = new Thickness(5d),
				HeightRequest = 40d,
				Text = "Show Filter",
				TextColor = Color.White
			};

			var noDataLabel = new Label
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = "There is no data available",
				TextColor = Color.Orange
			};
			// The label follows NoRecordExist while the grid and pager follow RecordExist, so the
			// view model must keep the two flags opposite or both states show at once.
			noDataLabel.SetBinding(VisualElement.IsVisibleProperty, "NoRecordExist");

			var pager = new SfDataPager
			{
				ButtonShape = ButtonShape.Circle,
				DisplayMode = PagerDisplayMode.FirstLastNumeric,
				HeightRequest = 50d,
				NumericButtonCount = 20,
				PageSize = 10
			};
			Grid.SetRow(pager, 0);
			pager.SetBinding(VisualElement.IsVisibleProperty, "RecordExist");
			// The pager receives the full collection and splits it by PageSize; for example, 35
			// items make four pages, the last holding 5 rows.
			pager.SetBinding(SfDataPager.SourceProperty, "CustomerInvoiceReportItems");
			// This replaces the 50 set above with a per-platform height: 50 on Android and iOS, 70
			// on WinPhone.
			pager.HeightRequest = new OnPlatform<double> { Android = 50d, WinPhone = 70d, iOS = 50d };

			var grid = new SfDataGrid
			{
				AllowDiagonalScrolling = false,
				AllowSorting = true,
				AutoGenerateColumns = false,
				ColumnSizer = ColumnSizer.Star,
				VerticalOverScrollMode = VerticalOverScrollMode.None
			};
			grid.SetBinding(VisualElement.IsVisibleProperty, "RecordExist");
			// Binding with source: pager reads PagedSource from the pager rather than from the
			// BindingContext, so the grid shows only the current page of at most 10 rows.
			grid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: pager));

			// These keys must already exist in the application's resources when the page is built,
			// because each lookup uses the dictionary indexer.
			var enumDescriptionConverter = (IValueConverter)Application.Current.Resources["EnumDescriptionConverter"];
			var utcToLocalDateTimeConverter = (IValueConverter)Application.Current.Resources["UtcToLocalDateTimeConverter"];
			var decimalConverter = (IValueConverter)Application.Current.Resources["DecimalConverter"];

			grid.Columns.Add(new GridTextColumn
			{
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Number",
				MappingName = "Number",
				TextAlignment = TextAlignment.Start
			});

			grid.Columns.Add(new GridTextColumn
			{
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Reference",
				MappingName = "Reference",
				TextAlignment = TextAlignment.Start
			});

			var branchColumn = new GridTextColumn
			{
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Branch",
				MappingName = "BranchName",
				TextAlignment = TextAlignment.Start
			};
			// The view model's flag decides at runtime whether the branch column is shown.
			branchColumn.SetBinding(GridColumn.IsHiddenProperty, "BranchIsHide");
			grid.Columns.Add(branchColumn);

			grid.Columns.Add(new GridTextColumn
			{
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Customer Name",
				MappingName = "CustomerName",
				TextAlignment = TextAlignment.Start
			});

			// This column has no MappingName, so its text comes from the Status value run through
			// the enum description converter.
			grid.Columns.Add(new GridTextColumn
			{
				DisplayBinding = new Binding("Status", converter: enumDescriptionConverter),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Status",
				TextAlignment = TextAlignment.Center
			});

			var masterGroupColumn = new GridTextColumn
			{
				HeaderFontAttribute = FontAttributes.Bold,
				MappingName = "MasterGroupName",
				TextAlignment = TextAlignment.Start
			};
			// The header text is bound, so its caption comes from the view model instead of being
			// fixed here.
			masterGroupColumn.SetBinding(GridColumn.HeaderTextProperty, "MasterGroupCaption");
			masterGroupColumn.SetBinding(GridColumn.IsHiddenProperty, "MasterGroupIsHide");
			grid.Columns.Add(masterGroupColumn);

			// The stored UTC value is turned into local time and then shown as month-day-year,
			// such as 03-07-2024.
			grid.Columns.Add(new GridTextColumn
			{
				DisplayBinding = new Binding("Date", converter: utcToLocalDateTimeConverter, stringFormat: "{0:MM-dd-yyyy}"),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Date",
				TextAlignment = TextAlignment.Start
			});

			grid.Columns.Add(new GridTextColumn
			{
				DisplayBinding = new Binding("DueDate", converter: utcToLocalDateTimeConverter, stringFormat: "{0:MM-dd-yyyy}"),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Due Date",
				TextAlignment = TextAlignment.Start
			});

			grid.Columns.Add(new GridTextColumn
			{
				DisplayBinding = new Binding("NetAmountAndCurrencyCode", stringFormat: "{0:#,#0.00}"),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Invoice Amount",
				TextAlignment = TextAlignment.End
			});

			// The format adds group separators and two decimals, so 1234.5 shows as 1,234.50.
			grid.Columns.Add(new GridTextColumn
			{
				DisplayBinding = new Binding("PaidAmountAndCurrencyCode", converter: decimalConverter, stringFormat: "{0:#,#0.00}"),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Paid Amount",
				TextAlignment = TextAlignment.End
			});

			grid.Columns.Add(new GridTextColumn
			{
				ColumnSizer = ColumnSizer.Star,
				DisplayBinding = new Binding("BalanceAndCurrencyCode", converter: decimalConverter, stringFormat: "{0:#,#0.00}"),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Balance",
				TextAlignment = TextAlignment.End
			});

			grid.Columns.Add(new GridTextColumn
			{
				DisplayBinding = new Binding("LastPaidDate", converter: utcToLocalDateTimeConverter, stringFormat: "{0:MM-dd-yyyy}"),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Last Paid Date",
				TextAlignment = TextAlignment.Start
			});

			// The popup has Apply Filter and Cancel buttons. Its form comes from
			// FilterFormTemplate, which is handed this page as its root.
			var popupView = new PopupView
			{
				AcceptButtonText = "Apply Filter",
				AppearanceMode = AppearanceMode.TwoButton,
				DeclineButtonText = "Cancel",
				HeaderTemplate = new DataTemplate(CreateFilterHeader),
				ContentTemplate = new DataTemplate(new FilterFormTemplate { root = this }.LoadDataTemplate)
			};
			// Pressing Apply Filter runs the view model's ShowReportCommand.
			popupView.SetBinding(PopupView.AcceptCommandProperty, "ShowReportCommand");

			var popupLayout = new SfPopupLayout { PopupView = popupView };

			filterButton.SetBinding(SfButton.CommandProperty, "OpenFullScreenDialog");
			// The "." path with the popup layout as source passes the layout object itself, so the
			// command receives the popup to open.
			filterButton.SetBinding(SfButton.CommandParameterProperty, new Binding(".", source: popupLayout));

			stackLayout.Children.Add(filterButton);
			stackLayout.Children.Add(noDataLabel);
			stackLayout.Children.Add(grid);
			stackLayout.Children.Add(pager);
			// The popup layout has to sit in the page's tree so it can be shown over the page.
			stackLayout.Children.Add(popupLayout);

			scrollView.Content = stackLayout;
			Content = scrollView;

			this.CustomerInvoiceReportForm = this;
			this.fullScreenPopupButton = filterButton;
			this.dataGrid = grid;
			this.dataPager = pager;
			this.FullScreenDialog = popupLayout;
		}
	}
}
