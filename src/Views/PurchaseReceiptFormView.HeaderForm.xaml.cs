/*
 * Builds the scrollable header form of a purchase receipt page in code and returns it as the
 * content of a data template. The form is a vertical stack of vendor, series and number, date,
 * warehouse, reference, master group, comments, an attachment list and a product detail button.
 * Every control is bound by path to the binding context the returned view inherits, so no view
 * model is referenced here. Three pickers forward their SelectionChanged events to view model
 * commands through behaviors built by CreateSelectionChangedBehavior. Styles and converters come
 * from FindResource, which searches the page held in root before the application resources.
 */
using LorroTix.Behaviors;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	public partial class PurchaseReceiptFormView : ContentPage
	{
		private sealed partial class FormContentTemplate
		{
			/// <summary>
			/// Page whose Resources are searched first by FindResource, and which is handed on to
			/// the attachment row template; when it is null, only application resources are used.
			/// </summary>
			internal PurchaseReceiptFormView root;

			/// <summary>
			/// Each call builds a new control tree with its own name scope, so repeated uses of the
			/// template never share controls or registered names. The result is typed as object so
			/// the method fits DataTemplate's factory delegate.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var scrollView = new ScrollView();
				var nameScope = new NameScope();
				// The names registered further down are held in this scope, which is attached to
				// the scroll view that serves as the tree's root.
				NameScope.SetNameScope(scrollView, nameScope);

				var formGrid = new Grid { BackgroundColor = Color.White };
				var formLayout = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				// Hidden receipt id
				var idEntry = new Entry { IsVisible = false };
				// All paths resolve against the inherited binding context, so the hidden entry
				// still carries PurchaseReceipt.Id inside the tree even though the user never sees
				// it.
				idEntry.SetBinding(Entry.TextProperty, new Binding("PurchaseReceipt.Id"));
				formLayout.Children.Add(idEntry);

				// Vendor
				var vendorLayout = new StackLayout();
				// ShowEntry is bound on the surrounding layout, while IsVendorEnabled is bound
				// separately on the autocomplete itself.
				vendorLayout.SetBinding(VisualElement.IsEnabledProperty, new Binding("ShowEntry"));

				var vendorAutoComplete = new SfAutoComplete
				{
					StyleId = "autoCompleteLableFont",
					DropDownItemHeight = 40,
					MaximumDropDownHeight = 150,
					Watermark = "Vendor",
					DisplayMemberPath = "Name"
				};
				vendorAutoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("VendorList"));
				vendorAutoComplete.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsVendorEnabled"));
				// TwoWay writes the picked vendor back to SelectedVendor, and the behavior added
				// below also raises VendorChangeCommand on the same SelectionChanged event.
				vendorAutoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedVendor", BindingMode.TwoWay));
				vendorAutoComplete.Style = (Style)FindResource("SfAutoCompleteStyle");
				vendorAutoComplete.Behaviors.Add(CreateSelectionChangedBehavior("VendorChangeCommand"));
				((INameScope)nameScope).RegisterName("autoCompleteLableFont", vendorAutoComplete);
				vendorLayout.Children.Add(vendorAutoComplete);

				var vendorErrorLabel = new Label
				{
					FontSize = 12,
					TextColor = Color.Red
				};
				// The same ValidationErrors[VendorId] entry feeds visibility through
				// ValidPropertyConverter and, two lines down, the text through
				// FirstValidationErrorConverter.
				vendorErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PurchaseReceipt.ValidationErrors[VendorId]", BindingMode.Default, (IValueConverter)FindResource("ValidPropertyConverter")));
				vendorErrorLabel.Style = (Style)FindResource("AutoCompleteValidationStyle");
				vendorErrorLabel.SetBinding(Label.TextProperty, new Binding("PurchaseReceipt.ValidationErrors[VendorId]", BindingMode.Default, (IValueConverter)FindResource("FirstValidationErrorConverter")));
				vendorLayout.Children.Add(vendorErrorLabel);
				formLayout.Children.Add(vendorLayout);

				// Series and number
				var seriesNumberGrid = new Grid { RowSpacing = 0 };
				// Star widths are proportional, so 35 and 65 give the series column 35 of every
				// 100 units of width and the number column the remaining 65.
				seriesNumberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });
				seriesNumberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) });

				var seriesGrid = new Grid { VerticalOptions = LayoutOptions.Center };
				Grid.SetRow(seriesGrid, 0);
				Grid.SetColumn(seriesGrid, 0);

				var seriesInputLayout = new SfTextInputLayout
				{
					ErrorColor = Color.Red,
					Hint = "Series"
				};
				seriesInputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("PurchaseReceipt.ValidationErrors[Series]", BindingMode.Default, (IValueConverter)FindResource("FirstValidationErrorConverter")));
				seriesInputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("PurchaseReceipt.ValidationErrors[Series]", BindingMode.Default, (IValueConverter)FindResource("ValidPropertyConverter")));
				// The series field gets a fixed true rather than the IsEnabled binding the other
				// fields use, so it stays enabled regardless of that flag.
				seriesInputLayout.SetValue(SfTextInputLayout.IsEnabledProperty, true);
				seriesInputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

				var seriesComboBox = new SfComboBox();
				seriesComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("SeriesList"));
				seriesComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedSeries", BindingMode.TwoWay));
				seriesComboBox.Style = (Style)FindResource("SfComboBoxStyle");
				// Besides SelectedSeries, the combo box text is bound to PurchaseReceipt.Series,
				// so the receipt's series value shows even when no item is selected.
				seriesComboBox.SetBinding(SfComboBox.TextProperty, new Binding("PurchaseReceipt.Series"));
				seriesComboBox.Behaviors.Add(CreateSelectionChangedBehavior("SeriesChangeCommand"));
				seriesInputLayout.InputView = seriesComboBox;
				seriesGrid.Children.Add(seriesInputLayout);
				seriesNumberGrid.Children.Add(seriesGrid);

				var numberGrid = new Grid { VerticalOptions = LayoutOptions.Center };
				Grid.SetRow(numberGrid, 0);
				Grid.SetColumn(numberGrid, 1);

				var numberInputLayout = new SfTextInputLayout
				{
					ErrorColor = Color.Red,
					Hint = "Auto Generated Number"
				};
				numberInputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("PurchaseReceipt.ValidationErrors[Number]", BindingMode.Default, (IValueConverter)FindResource("FirstValidationErrorConverter")));
				numberInputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("PurchaseReceipt.ValidationErrors[Number]", BindingMode.Default, (IValueConverter)FindResource("ValidPropertyConverter")));
				// The number field, and most fields below, are enabled or disabled together
				// through the single IsEnabled property of the binding context.
				numberInputLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
				numberInputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

				var numberEntry = new Entry();
				numberEntry.Style = (Style)FindResource("EntryStyle");
				numberEntry.SetBinding(Entry.TextProperty, new Binding("PurchaseReceipt.Number", BindingMode.TwoWay));
				numberInputLayout.InputView = numberEntry;
				numberGrid.Children.Add(numberInputLayout);
				seriesNumberGrid.Children.Add(numberGrid);
				formLayout.Children.Add(seriesNumberGrid);

				// Date
				var dateInputLayout = new SfTextInputLayout { Hint = "Date" };
				dateInputLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
				dateInputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

				var datePicker = new DatePicker();
				// Because the binding is TwoWay with a converter, a date the user picks passes
				// back through UtcToLocalDateTimeConverter before it is written to
				// PurchaseReceipt.Date.
				datePicker.SetBinding(DatePicker.DateProperty, new Binding("PurchaseReceipt.Date", BindingMode.TwoWay, (IValueConverter)FindResource("UtcToLocalDateTimeConverter")));
				datePicker.FontSize = 12;
				datePicker.Style = (Style)FindResource("NullableDatePicker");
				datePicker.TextColor = Color.Black;
				dateInputLayout.InputView = datePicker;
				formLayout.Children.Add(dateInputLayout);

				// Warehouse
				var warehouseInputLayout = new SfTextInputLayout
				{
					ErrorColor = Color.Red,
					Hint = "Warehouse"
				};
				warehouseInputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("PurchaseReceipt.ValidationErrors[Warehouse]", BindingMode.Default, (IValueConverter)FindResource("FirstValidationErrorConverter")));
				warehouseInputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("PurchaseReceipt.ValidationErrors[Warehouse]", BindingMode.Default, (IValueConverter)FindResource("ValidPropertyConverter")));
				warehouseInputLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
				// The warehouse field hides entirely when ShowWarehouse is false; its errors are
				// read under the key Warehouse, not under a key ending in Id.
				warehouseInputLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowWarehouse"));
				warehouseInputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

				var warehouseComboBox = new SfComboBox { DisplayMemberPath = "Name" };
				warehouseComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("WarehouseList"));
				warehouseComboBox.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
				warehouseComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedWarehouse", BindingMode.TwoWay));
				warehouseComboBox.Style = (Style)FindResource("SfComboBoxStyle");
				// The warehouse selection also fires WarehouseChangeCommand, in addition to the
				// TwoWay write to SelectedWarehouse.
				warehouseComboBox.Behaviors.Add(CreateSelectionChangedBehavior("WarehouseChangeCommand"));
				warehouseInputLayout.InputView = warehouseComboBox;
				formLayout.Children.Add(warehouseInputLayout);

				// Reference
				var referenceInputLayout = new SfTextInputLayout { Hint = "Reference" };
				referenceInputLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
				referenceInputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

				var referenceEntry = new Entry();
				referenceEntry.Style = (Style)FindResource("EntryStyle");
				referenceEntry.SetBinding(Entry.TextProperty, new Binding("PurchaseReceipt.Reference", BindingMode.TwoWay));
				referenceInputLayout.InputView = referenceEntry;
				formLayout.Children.Add(referenceInputLayout);

				// Master group
				var masterGroupInputLayout = new SfTextInputLayout();
				// The hint text comes from MasterGroupCaption instead of a fixed string.
				masterGroupInputLayout.SetBinding(SfTextInputLayout.HintProperty, new Binding("MasterGroupCaption"));
				masterGroupInputLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
				// MasterGroupEnable drives the visibility of this layout and, below, both the
				// enabled state and the visibility of its combo box.
				masterGroupInputLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
				masterGroupInputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

				var masterGroupComboBox = new SfComboBox
				{
					StyleId = "comboBox3",
					DisplayMemberPath = "Name"
				};
				masterGroupComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("MasterGroupsList"));
				masterGroupComboBox.SetBinding(VisualElement.IsEnabledProperty, new Binding("MasterGroupEnable"));
				masterGroupComboBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupEnable"));
				masterGroupComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedMasterGroup", BindingMode.TwoWay));
				masterGroupComboBox.Style = (Style)FindResource("SfComboBoxStyle");
				((INameScope)nameScope).RegisterName("comboBox3", masterGroupComboBox);
				masterGroupInputLayout.InputView = masterGroupComboBox;
				formLayout.Children.Add(masterGroupInputLayout);

				var masterGroupErrorLabel = new Label
				{
					FontSize = 12,
					TextColor = Color.Red
				};
				// The master group error does not come from ValidationErrors; its visibility
				// follows MasterGroupValidateToggle and its text follows MasterGroupValidateLabel.
				masterGroupErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("MasterGroupValidateToggle"));
				masterGroupErrorLabel.SetBinding(Label.TextProperty, new Binding("MasterGroupValidateLabel"));
				formLayout.Children.Add(masterGroupErrorLabel);

				// Comments
				var commentsInputLayout = new SfTextInputLayout
				{
					Margin = new Thickness(0, -3, 0, 10),
					ErrorColor = Color.Red,
					Hint = "Comments"
				};
				// Comments errors use the same converter pair as the other validated fields, keyed
				// by Comments.
				commentsInputLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("PurchaseReceipt.ValidationErrors[Comments]", BindingMode.Default, (IValueConverter)FindResource("FirstValidationErrorConverter")));
				commentsInputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("PurchaseReceipt.ValidationErrors[Comments]", BindingMode.Default, (IValueConverter)FindResource("ValidPropertyConverter")));
				commentsInputLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
				commentsInputLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

				var commentsEditor = new Editor { StyleId = "comments" };
				commentsEditor.Style = (Style)FindResource("Editor");
				commentsEditor.SetBinding(Editor.TextProperty, new Binding("PurchaseReceipt.Comments", BindingMode.TwoWay));
				((INameScope)nameScope).RegisterName("comments", commentsEditor);
				commentsInputLayout.InputView = commentsEditor;
				formLayout.Children.Add(commentsInputLayout);

				// Attachments
				var takePhotoButton = new SfButton
				{
					StyleId = "takePhoto",
					Margin = new Thickness(0, 0, 0, 5)
				};
				// The colour is set as a local value; such a value takes precedence over anything
				// the style applied two lines below sets for the same property.
				takePhotoButton.SetValue(SfButton.BackgroundColorProperty, Color.FromRgb(64, 220, 178));
				takePhotoButton.SetBinding(SfButton.CommandProperty, new Binding("TakeAttachment"));
				takePhotoButton.Style = (Style)FindResource("SfButton");
				takePhotoButton.SetValue(SfButton.TextProperty, "Upload Attachment");
				((INameScope)nameScope).RegisterName("takePhoto", takePhotoButton);
				formLayout.Children.Add(takePhotoButton);

				var attachmentLayout = new StackLayout
				{
					Margin = new Thickness(0, 0, 0, 5),
					Padding = new Thickness(0, 4, 0, 0)
				};

				// SingleDeselect allows one selected row at a time and clears the selection when
				// that row is tapped again.
				var attachmentListView = new SfListView
				{
					StyleId = "attachmentListView",
					SelectionMode = Syncfusion.ListView.XForms.SelectionMode.SingleDeselect
				};
				// The height comes from a Height property on the binding context, so the list's
				// size is controlled by the view model rather than by its contents.
				attachmentListView.SetBinding(VisualElement.HeightRequestProperty, new Binding("Height"));
				attachmentListView.SetBinding(SfListView.IsScrollBarVisibleProperty, new Binding("ShowAttachmentScroll", BindingMode.TwoWay));
				// Rows are generated from PurchaseReceipt.Attachments through the template
				// assigned on the next line.
				attachmentListView.SetBinding(SfListView.ItemsSourceProperty, new Binding("PurchaseReceipt.Attachments"));
				// The attachment rows share this page's root for resource lookup.
				attachmentListView.ItemTemplate = new DataTemplate(new PurchaseReceiptTemplates.AttachmentTemplate { root = root }.LoadDataTemplate);
				((INameScope)nameScope).RegisterName("attachmentListView", attachmentListView);
				attachmentLayout.Children.Add(attachmentListView);
				formLayout.Children.Add(attachmentLayout);

				// Product detail
				var detailButton = new SfButton { Margin = new Thickness(0, -5, 0, 5) };
				detailButton.SetBinding(SfButton.BorderColorProperty, new Binding("PurchaseReceiptDetailButtonBorderColor", BindingMode.TwoWay));
				detailButton.SetBinding(SfButton.CommandProperty, new Binding("PurchaseReceiptDetailCommand"));
				detailButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
				// Visibility and enabled state both follow IsEnabled, so the detail button
				// disappears, rather than greying out, when the form is disabled.
				detailButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled"));
				detailButton.Style = (Style)FindResource("SfDetailButton");
				detailButton.SetValue(SfButton.TextProperty, "Add Product Detail");
				formLayout.Children.Add(detailButton);

				formGrid.Children.Add(formLayout);
				// The white grid wraps the stack, so the background spans the whole scrolled area.
				scrollView.Content = formGrid;
				return scrollView;
			}

			/// <summary>
			/// Returns a new behavior for each control, whose command binds to the given path and
			/// which listens to that control's SelectionChanged event; the path resolves against
			/// the binding context the behavior receives.
			/// </summary>
			private static EventToCommandBehavior CreateSelectionChangedBehavior(string commandPath)
			{
				var behavior = new EventToCommandBehavior();
				behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
				behavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
				return behavior;
			}

			/// <summary>
			/// The page's dictionary is tried first, so a key defined there overrides the
			/// application-level one. If the key exists in neither dictionary, the indexer in the
			/// final lookup throws. A value of the wrong type fails later, at the caller's cast.
			/// </summary>
			private object FindResource(string key)
			{
				if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out object value))
				{
					return value;
				}

				// Reached when root is null, when it has no Resources, or when its dictionary
				// lacks the key; Application.Current must already exist at that point.
				return Application.Current.Resources[key];
			}
		}
	}
}
