/*
 * Builds the report page in code: a filter button opens a popup whose Apply runs the report
 * command, and a pager splits the bound items into 10-row pages for the grid.
 */
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views.Reports.SaleReturnReport
{
	public partial class SaleReturnReport : global::Xamarin.Forms.ContentPage
	{
		private SaleReturnReport SaleReturnReportForm;
		private SfButton fullScreenPopupButton;
		private SfDataGrid dataGrid;
		/// <summary>
		/// The grid takes its rows from this pager's PagedSource, so the grid stays empty until the
		/// pager's Source binding is filled.
		/// </summary>
		private SfDataPager dataPager;
		private SfPopupLayout FullScreenDialog;

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent()
		{
			var scrollView = new ScrollView();
			var stackLayout = new StackLayout();
			var noDataLabel = new Label();

			SaleReturnReportForm = this;
			fullScreenPopupButton = new SfButton();
			dataGrid = new SfDataGrid();
			dataPager = new SfDataPager();
			FullScreenDialog = new SfPopupLayout();

			INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);

			void RegisterName(string name, Element element)
			{
				nameScope.RegisterName(name, element);
				if (element.StyleId == null)
					element.StyleId = name;
			}

			RegisterName("SaleReturnReportForm", this);
			RegisterName("fullScreenPopupButton", fullScreenPopupButton);
			RegisterName("dataGrid", dataGrid);
			RegisterName("dataPager", dataPager);
			RegisterName("FullScreenDialog", FullScreenDialog);

			SetBinding(Page.TitleProperty, new Binding("PageTitle"));
			NavigationPage.SetBackButtonTitle(this, "Back");

			fullScreenPopupButton.Margin = new Thickness(10.0, 10.0, 10.0, 10.0);
			fullScreenPopupButton.SetValue(SfButton.BackgroundColorProperty, new Color(0.250980406999588, 0.8627451062202454, 0.6980392336845398, 1.0));
			fullScreenPopupButton.SetBinding(SfButton.CommandProperty, new Binding("OpenFullScreenDialog"));
			fullScreenPopupButton.SetBinding(SfButton.CommandParameterProperty, new Binding(".", source: FullScreenDialog));
			fullScreenPopupButton.SetValue(SfBorder.CornerRadiusProperty, new Thickness(5.0));
			fullScreenPopupButton.HeightRequest = 40.0;
			fullScreenPopupButton.Text = "Show Filter";
			fullScreenPopupButton.TextColor = Color.White;
			stackLayout.Children.Add(fullScreenPopupButton);

			noDataLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
			noDataLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoRecordExist"));
			noDataLabel.Text = "There is no data available";
			noDataLabel.TextColor = Color.Orange;
			stackLayout.Children.Add(noDataLabel);

			dataGrid.AllowDiagonalScrolling = false;
			dataGrid.AllowSorting = true;
			dataGrid.AutoGenerateColumns = false;
			dataGrid.ColumnSizer = ColumnSizer.SizeToHeader;
			dataGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("RecordExist"));
			dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PagedSource", source: dataPager));
			dataGrid.VerticalOverScrollMode = VerticalOverScrollMode.None;

			var branchColumn = new GridTextColumn
			{
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Branch",
				MappingName = "BranchName",
			};
			branchColumn.SetBinding(GridColumn.IsHiddenProperty, new Binding("BranchIsHide"));
			branchColumn.TextAlignment = TextAlignment.Start;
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
				HeaderFontAttribute = FontAttributes.Bold
			};
			masterGroupColumn.SetBinding(GridColumn.HeaderTextProperty, new Binding("MasterGroupCaption"));
			masterGroupColumn.SetBinding(GridColumn.IsHiddenProperty, new Binding("MasterGroupIsHide"));
			masterGroupColumn.MappingName = "MasterGroupName";
			masterGroupColumn.TextAlignment = TextAlignment.Start;
			dataGrid.Columns.Add(masterGroupColumn);

			var utcToLocalDateTimeConverter = (IValueConverter)Application.Current.Resources["UtcToLocalDateTimeConverter"];
			dataGrid.Columns.Add(new GridTextColumn
			{
				DisplayBinding = new Binding("Date", converter: utcToLocalDateTimeConverter, stringFormat: "{0:MM-dd-yyyy}"),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Date",
				TextAlignment = TextAlignment.Start
			});

			dataGrid.Columns.Add(new GridTextColumn
			{
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Amount",
				MappingName = "NetAmountAndCurrencyCode",
				TextAlignment = TextAlignment.Start
			});

			var enumDescriptionConverter = (IValueConverter)Application.Current.Resources["EnumDescriptionConverter"];
			dataGrid.Columns.Add(new GridTextColumn
			{
				DisplayBinding = new Binding("Status", converter: enumDescriptionConverter),
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderText = "Status",
				TextAlignment = TextAlignment.Center
			});
			stackLayout.Children.Add(dataGrid);

			Grid.SetRow(dataPager, 0);
			dataPager.ButtonShape = ButtonShape.Circle;
			dataPager.DisplayMode = PagerDisplayMode.FirstLastNumeric;
			dataPager.HeightRequest = 50.0;
			dataPager.SetBinding(VisualElement.IsVisibleProperty, new Binding("RecordExist"));
			dataPager.NumericButtonCount = 20;
			dataPager.PageSize = 10;
			dataPager.SetBinding(SfDataPager.SourceProperty, new Binding("SaleReturnReportItems"));
			var pagerHeight = new OnPlatform<double>
			{
				Android = 50.0,
				WinPhone = 70.0,
				iOS = 50.0
			};
			dataPager.HeightRequest = pagerHeight;
			stackLayout.Children.Add(dataPager);

			var popupView = new PopupView
			{
				AcceptButtonText = "Apply Filter"
			};
			popupView.SetBinding(PopupView.AcceptCommandProperty, new Binding("ShowReportCommand"));
			popupView.AppearanceMode = AppearanceMode.TwoButton;
			popupView.DeclineButtonText = "Cancel";

			popupView.HeaderTemplate = CreateFilterHeaderTemplate();
			popupView.ContentTemplate = new DataTemplate(new FilterFormTemplate { root = this }.LoadDataTemplate);

			FullScreenDialog.PopupView = popupView;
			stackLayout.Children.Add(FullScreenDialog);

			scrollView.Content = stackLayout;
			Content = scrollView;
		}
	}
}
