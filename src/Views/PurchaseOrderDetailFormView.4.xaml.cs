/*
 * Builds the purchase order detail form page by looking up its data view metadata, binding a
 * FormPageModel, loading the XAML and binding the form controls inside stackLayout. When the page
 * reappears, the model is rebuilt if the static FormPageModel.UpdateRequired flag is set.
 * XamlOverrides supplies the grouping option templates for the taxes and taxes_MULTI controls, and
 * those templates read the page's BindingContext when they are instantiated. The binding context
 * must therefore be a FormPageModel before the templates are used.
 */
using Refit;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.Buttons;

using LorroTix.Rest;
using LorroTix.ViewModels;
using LorroTix.Themes;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseOrderDetailFormView : ContentPage
	{
		/// <summary>
		/// Holds the data view metadata; its d member supplies ViewName and ModuleName each time a
		/// view model is built.
		/// </summary>
		private DataViewResponse<PURCHASE_ORDERS_DETAIL> dataViewResponse;

		public PurchaseOrderDetailFormView()
		{
			dataViewResponse = new DataViewResponse<PURCHASE_ORDERS_DETAIL>();
			// The key is resolved in two steps: the string stored in GlobalStorage under
			// "PURCHASE_ORDERS_DETAIL" indexes App.Metadata, and the result is cast to the typed
			// data view.
			dataViewResponse.d = (IDataView<PURCHASE_ORDERS_DETAIL>) App.Metadata[GlobalStorage.Current.Get("PURCHASE_ORDERS_DETAIL")];
			FormPageModel viewModel = new FormPageModel("PurchaseOrderDetailFormView", dataViewResponse.d.ViewName, dataViewResponse.d.ModuleName);
			// The binding context is set before InitializeComponent so that XAML bindings and the
			// templates from XamlOverrides find a FormPageModel.
			BindingContext = viewModel;
			InitializeComponent();
			this.XamlOverrides();
			// This step must follow InitializeComponent, because stackLayout and the named
			// controls exist only once the XAML is loaded.
			Utils.BindFormViewControls("PurchaseOrderDetailFormView", stackLayout, dataViewResponse);
			look_DIED_OF_DESEASE_NAME.DropDownStyle.PopUpHeight = 200;
			AUX_DROPDOWNLIST_button.Source = ThemeUtils.GetThemedImagePath("AUX_DROPDOWNLIST.png");
		}

		// http://www.syncfusion.com/kb/6955/how-to-load-content-view-on-demand
		// http://www.syncfusion.com/kb/6789/how-to-use-inline-editor-for-sfdatagrid-without-using-editingtemplate
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// UpdateRequired is static on FormPageModel, so this instance clears it after
			// rebuilding, and the flag stays cleared for any other page that reads it.
			if ( FormPageModel.UpdateRequired )
			{
				FormPageModel viewModel = new FormPageModel("PurchaseOrderDetailFormView", dataViewResponse.d.ViewName, dataViewResponse.d.ModuleName);
				BindingContext = viewModel;
				FormPageModel.UpdateRequired = false;
			}
		}

		/// <summary>
		/// The label binds TaxesPopupTitle from whatever binding context the generated view
		/// receives.
		/// </summary>
		private DataTemplate TaxesPopupTitleTemplate()
		{
			return new DataTemplate
			(() =>
			{
				StackLayout stack = new StackLayout()
				{
					Padding = new Thickness(20, 10, 0, 0),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				Label label = new Label()
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = 19,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.WordWrap,
					TextColor = Color.Black
				};
				label.SetBinding(Label.TextProperty, "TaxesPopupTitle");
				stack.Children.Add(label);

				return stack;
			});
		}

		// http://www.syncfusion.com/kb/6940/xamarin-forms-how-to-control-visibility-for-a-column-in-sfdatagrid
		public void XamlOverrides()
		{
			#region SingleSelect
			// The lambda runs only when the control instantiates the template, so the title is
			// read from the BindingContext current at that moment, including a model rebuilt in
			// OnAppearing.
			taxes.GroupingOptionsTemplate = new DataTemplate
			(() =>
			{
				Grid grid = new Grid()
				{
					BackgroundColor = ColorResources.GetSecondaryBackgroundColor2(),
					RowDefinitions = new RowDefinitionCollection()
					{
						new RowDefinition { Height = 50 }
					}
				};
				// Row 0 holds the heading label.
				grid.RowDefinitions[0].Height = 50;

				grid.ColumnDefinitions.Add
				(
					new ColumnDefinition
					{
						Width = new GridLength(100, GridUnitType.Star)
					}
				);

				Label label = new Label()
				{
					Text = (this.BindingContext as FormPageModel).TaxesPopupTitle,
					Padding = new Thickness(10),
					FontAttributes = FontAttributes.Bold,
					FontSize = 19,
					TextColor = ColorResources.GetSecondaryBackgroundTextColor2()
				};
				Grid.SetRow(label, 0);
				grid.Children.Add(label);
				
				return grid;
			});
			#endregion

			#region MultiSelect
			// This uses the same heading layout as the single-select template, followed by one row
			// per TaxesMulti2 entry.
			taxes_MULTI.GroupingOptionsTemplate = new DataTemplate
			(() =>
			{
				Grid grid = new Grid()
				{
					BackgroundColor = ColorResources.GetSecondaryBackgroundColor2(),
					RowDefinitions = new RowDefinitionCollection()
					{
						new RowDefinition { Height = 50 }
					}
				};
				grid.RowDefinitions[0].Height = 50;

				grid.ColumnDefinitions.Add
				(
					new ColumnDefinition
					{
						Width = new GridLength(100, GridUnitType.Star)
					}
				);

				Label label = new Label()
				{
					Text = (this.BindingContext as FormPageModel).TaxesMultiSelect2LoadingLabel,
					Padding = new Thickness(10),
					FontAttributes = FontAttributes.Bold,
					FontSize = 19,
					TextColor = ColorResources.GetSecondaryBackgroundTextColor2()
				};
				Grid.SetRow(label, 0);
				grid.Children.Add(label);
				
				// Entry i goes into grid row i + 1 because row 0 is the heading. For example,
				// three entries fill rows 1 to 3, giving four row definitions in total.
				for ( int i = 0; i < (this.BindingContext as FormPageModel).TaxesMulti2.Count; i++ )
				{
					CheckList row = (this.BindingContext as FormPageModel).TaxesMulti2[i];
					// On a change, every TaxesMulti2 entry whose Value equals the sender's Text
					// takes the sender's IsChecked as its ItemChecked.
					row.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler((sender, e) =>
					{
						SfCheckBox chkItem = sender as SfCheckBox;
						for ( int j = 0; j < (this.BindingContext as FormPageModel).TaxesMulti2.Count; j++ )
						{
							if ( (this.BindingContext as FormPageModel).TaxesMulti2[j].Value == chkItem.Text )
							{
								(this.BindingContext as FormPageModel).TaxesMulti2[j].ItemChecked = chkItem.IsChecked;
							}
						}
					});
				
					// A 50-unit row is added for each entry before it is placed.
					grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
					Grid.SetRow(row, i + 1);
					grid.Children.Add(row);
				}
				
				return grid;
			});
			#endregion
		}
	}
}
