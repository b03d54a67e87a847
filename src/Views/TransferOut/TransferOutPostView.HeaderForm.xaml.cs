/*
 * Builds in code the header part of the transfer-out posting page: a scroll view holding a white
 * grid with a vertical stack of labelled inputs. Each input is bound by path to whatever binding
 * context the returned view receives. The warehouse and series pickers pass selection changes to
 * commands through EventToCommandBehavior, while the entries, editor and date picker write back
 * into TransferOut. BindValidation links several input layouts to entries of
 * TransferOut.ValidationErrors, and FindResource supplies every style and converter from the
 * application resources, so those keys must exist before LoadDataTemplate runs.
 */
namespace LorroTix.Views.TransferOut
{
    using global::LorroTix.Behaviors;
    using Syncfusion.XForms.Buttons;
    using Syncfusion.XForms.ComboBox;
    using Syncfusion.XForms.TextInputLayout;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class TransferOutPostView : ContentPage
    {
        private sealed partial class HeaderFormTemplate
        {
            /// <summary>
            /// Each call creates a new control tree and its own name scope, so no element is shared
            /// between results; the root ScrollView is returned typed as object.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var scrollView = new ScrollView();
                var rootGrid = new Grid();
                var stackLayout = new StackLayout();

                // The name scope is attached to the scroll view so that names registered below
                // resolve within this tree; the comments editor is the only element registered in
                // it.
                var nameScope = new NameScope();
                NameScope.SetNameScope(scrollView, nameScope);

                rootGrid.BackgroundColor = Color.White;
                stackLayout.Orientation = StackOrientation.Vertical;
                stackLayout.VerticalOptions = LayoutOptions.FillAndExpand;

                // Hidden transfer id
                var idEntry = new Entry();
                // The Entry is never shown and only carries TransferOut.Id within the form.
                idEntry.IsVisible = false;
                idEntry.SetBinding(Entry.TextProperty, new Binding("TransferOut.Id"));
                stackLayout.Children.Add(idEntry);

                // From warehouse
                var fromWarehouseLayout = new SfTextInputLayout();
                // The key "FromId" selects which entry of ValidationErrors drives this field's
                // error text and error state.
                BindValidation(fromWarehouseLayout, "FromId");
                fromWarehouseLayout.Hint = "From Warehouse";
                // The layout and its combo box are both bound to IsEnabled, so a single property
                // on the binding context locks or unlocks this field.
                fromWarehouseLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
                fromWarehouseLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

                var fromWarehouseComboBox = new SfComboBox();
                // Items come from FromWarehouseList and are displayed by their Name property; the
                // whole selected item object is written back to SelectedFromWarehouse.
                fromWarehouseComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("FromWarehouseList"));
                fromWarehouseComboBox.DisplayMemberPath = "Name";
                fromWarehouseComboBox.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
                fromWarehouseComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedFromWarehouse", BindingMode.TwoWay));
                fromWarehouseComboBox.Style = (Style)FindResource("SfComboBoxStyle");

                // The behavior runs FromWarehouseChangeCommand when the event named below fires;
                // that name is matched as text, so it must be spelled exactly as the SfComboBox
                // event.
                var fromWarehouseBehavior = new EventToCommandBehavior();
                fromWarehouseBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("FromWarehouseChangeCommand"));
                fromWarehouseBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                fromWarehouseComboBox.Behaviors.Add(fromWarehouseBehavior);

                // Setting InputView places the combo box inside the layout, which draws the hint,
                // border and error text around it.
                fromWarehouseLayout.InputView = fromWarehouseComboBox;
                stackLayout.Children.Add(fromWarehouseLayout);

                // To warehouse
                var toWarehouseLayout = new SfTextInputLayout();
                // The key is passed exactly as written, and the ValidationErrors lookup uses this
                // text.
                BindValidation(toWarehouseLayout, "toId");
                toWarehouseLayout.Hint = "To Warehouse";
                toWarehouseLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
                toWarehouseLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

                // Built the same way as the from-warehouse picker, but reading ToWarehouseList and
                // writing SelectedToWarehouse.
                var toWarehouseComboBox = new SfComboBox();
                toWarehouseComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("ToWarehouseList"));
                toWarehouseComboBox.DisplayMemberPath = "Name";
                toWarehouseComboBox.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
                toWarehouseComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedToWarehouse", BindingMode.TwoWay));
                toWarehouseComboBox.Style = (Style)FindResource("SfComboBoxStyle");

                var toWarehouseBehavior = new EventToCommandBehavior();
                toWarehouseBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("ToWarehouseChangeCommand"));
                toWarehouseBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                toWarehouseComboBox.Behaviors.Add(toWarehouseBehavior);

                toWarehouseLayout.InputView = toWarehouseComboBox;
                stackLayout.Children.Add(toWarehouseLayout);

                // Series and number
                var numberGrid = new Grid();
                numberGrid.RowSpacing = 0;
                // Star widths share the row width in a 35:65 ratio; on a 400-unit-wide row, series
                // gets 140 and the number gets 260.
                numberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });
                numberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) });

                var seriesGrid = new Grid();
                Grid.SetRow(seriesGrid, 0);
                Grid.SetColumn(seriesGrid, 0);
                seriesGrid.VerticalOptions = LayoutOptions.Center;

                var seriesLayout = new SfTextInputLayout();
                seriesLayout.Hint = "Series";
                // Series is enabled directly and is neither bound to IsEnabled nor validated, so
                // it stays selectable when the other fields are locked.
                seriesLayout.IsEnabled = true;
                seriesLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

                var seriesComboBox = new SfComboBox();
                seriesComboBox.SetBinding(SfComboBox.DataSourceProperty, new Binding("SeriesList"));
                seriesComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("SelectedSeries", BindingMode.TwoWay));
                seriesComboBox.Style = (Style)FindResource("SfComboBoxStyle");
                // Text is bound to TransferOut.Series alongside SelectedItem, so the box can show
                // the stored series text.
                seriesComboBox.SetBinding(SfComboBox.TextProperty, new Binding("TransferOut.Series"));

                var seriesBehavior = new EventToCommandBehavior();
                seriesBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("SeriesChangeCommand"));
                seriesBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                seriesComboBox.Behaviors.Add(seriesBehavior);

                seriesLayout.InputView = seriesComboBox;
                seriesGrid.Children.Add(seriesLayout);
                numberGrid.Children.Add(seriesGrid);

                var autoNumberGrid = new Grid();
                Grid.SetRow(autoNumberGrid, 0);
                Grid.SetColumn(autoNumberGrid, 1);
                autoNumberGrid.VerticalOptions = LayoutOptions.Center;

                var numberLayout = new SfTextInputLayout();
                // With BindValidation, the key "Number" builds the path
                // TransferOut.ValidationErrors[Number].
                BindValidation(numberLayout, "Number");
                numberLayout.Hint = "Auto Generated Number";
                numberLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
                numberLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

                var numberEntry = new Entry();
                numberEntry.Style = (Style)FindResource("EntryStyle");
                // The hint says the number is generated, but the entry is bound two-way and
                // editable whenever IsEnabled is true.
                numberEntry.SetBinding(Entry.TextProperty, new Binding("TransferOut.Number", BindingMode.TwoWay));

                numberLayout.InputView = numberEntry;
                autoNumberGrid.Children.Add(numberLayout);
                numberGrid.Children.Add(autoNumberGrid);
                stackLayout.Children.Add(numberGrid);

                // Date
                var dateLayout = new SfTextInputLayout();
                dateLayout.Hint = "Date";
                dateLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

                var datePicker = new DatePicker();
                // The value passes through the converter found under that key in both directions,
                // because the binding is two-way.
                datePicker.SetBinding(DatePicker.DateProperty, new Binding("TransferOut.Date", BindingMode.TwoWay, (IValueConverter)FindResource("UtcToLocalDateTimeConverter")));
                datePicker.Style = (Style)FindResource("NullableDatePicker");

                dateLayout.InputView = datePicker;
                stackLayout.Children.Add(dateLayout);

                // Reference
                var referenceLayout = new SfTextInputLayout();
                referenceLayout.Hint = "Reference";
                referenceLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

                var referenceEntry = new Entry();
                referenceEntry.Style = (Style)FindResource("EntryStyle");
                referenceEntry.SetBinding(Entry.TextProperty, new Binding("TransferOut.Reference", BindingMode.TwoWay));

                referenceLayout.InputView = referenceEntry;
                stackLayout.Children.Add(referenceLayout);

                // Comments
                var commentsLayout = new SfTextInputLayout();
                // The negative top margin pulls the comments block up 3 units, and the bottom
                // margin leaves 10 units before the button.
                commentsLayout.Margin = new Thickness(0, -3, 0, 10);
                BindValidation(commentsLayout, "Comments");
                commentsLayout.Hint = "Comments";
                commentsLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
                commentsLayout.Style = (Style)FindResource("sftextInputLayoutStyle");

                var commentsEditor = new Editor();
                ((INameScope)nameScope).RegisterName("comments", commentsEditor);
                // A newly created editor gets the same id as its registered name, unless a StyleId
                // is already set.
                if (commentsEditor.StyleId == null)
                {
                    commentsEditor.StyleId = "comments";
                }
                commentsEditor.Style = (Style)FindResource("Editor");
                commentsEditor.SetBinding(Editor.TextProperty, new Binding("TransferOut.Comments", BindingMode.TwoWay));

                commentsLayout.InputView = commentsEditor;
                stackLayout.Children.Add(commentsLayout);

                // Product detail button
                var detailButton = new SfButton();
                detailButton.Margin = new Thickness(0, -5, 0, 5);
                // The border color is taken from a property of the binding context, so that code
                // can change how the button looks.
                detailButton.SetBinding(SfButton.BorderColorProperty, new Binding("TransferOutDetailButtonBorderColor", BindingMode.TwoWay));
                detailButton.SetBinding(SfButton.CommandProperty, new Binding("TransferOutDetailCommand"));
                detailButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
                // Visibility and enablement both follow IsEnabled, so a locked form hides the
                // button instead of greying it out.
                detailButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled"));
                detailButton.Style = (Style)FindResource("SfDetailButton");
                detailButton.Text = "Add Product Detail";
                stackLayout.Children.Add(detailButton);

                // The tree is assembled from the inside out: the stack goes into the grid, and the
                // grid becomes the scroll view's content.
                rootGrid.Children.Add(stackLayout);
                scrollView.Content = rootGrid;

                return scrollView;
            }

            /// <summary>
            /// Shows the validation errors for one field: both bindings use the same indexer path,
            /// so the error text and the error state update together when that entry changes. For
            /// example, field "Comments" gives TransferOut.ValidationErrors[Comments];
            /// FirstValidationErrorConverter turns that value into the displayed text, and
            /// ValidPropertyConverter turns it into HasError.
            /// </summary>
            private void BindValidation(SfTextInputLayout layout, string field)
            {
                var path = "TransferOut.ValidationErrors[" + field + "]";
                // Errors are drawn in red regardless of the style set later on the layout.
                layout.ErrorColor = Color.Red;
                layout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding(path, converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
                layout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding(path, converter: (IValueConverter)FindResource("ValidPropertyConverter")));
            }

            /// <summary>
            /// Resources are searched in the application resources. A missing key gives null, and the
            /// callers cast that to Style or IValueConverter without a check.
            /// </summary>
            private object FindResource(string key)
            {
                // Each link is checked for null in order before the lookup, so a missing
                // application or dictionary gives null just as a missing key does; resources
                // defined on the page itself are not searched.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                return null;
            }
        }
    }
}
