/*
 * Builds the header form for an inventory adjustment in code: a scroll view holding a white grid,
 * which holds a vertical stack of an adjustment type picker, series and number, date, reference, a
 * master group picker and a detail button. Every control binds by relative path against whatever
 * binding context the returned tree inherits. The view model therefore supplies the lists,
 * selections, flags and commands, and selection changes reach it through commands.
 * LoadDataTemplate does all the work, RegisterName names chosen controls in a scope owned by each
 * built tree, and GetStaticResource fetches styles and converters from the application resources
 * as each control is built.
 */
using System.Collections.Generic;
using System.Linq;
using LorroTix.Behaviors;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class InventoryAdjustmentPostView : ContentPage
    {
        private sealed partial class HeaderFormTemplate
        {
            /// <summary>
            /// Creates a fresh control tree on every call, so each result gets its own name scope
            /// and its own bindings. Any missing resource key stops the call with the
            /// KeyNotFoundException thrown by GetStaticResource.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var scrollView = new ScrollView();
                // The name scope is attached to the root, so names registered below resolve within
                // this tree only. Each call makes a new NameScope, so several trees built here can
                // reuse the same names.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(scrollView, nameScope);

                // The nesting is scroll view, then white grid, then form stack; the grid only
                // supplies the background behind the stack.
                var grid = new Grid { BackgroundColor = Color.White };
                var form = new StackLayout
                {
                    Margin = new Thickness(10d, 10d, 10d, 10d),
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                // A hidden entry keeps the adjustment's Id bound inside the tree without showing
                // it to the user.
                var idEntry = new Entry { IsVisible = false };
                idEntry.SetBinding(Entry.TextProperty, "InventoryAdjustment.Id");
                form.Children.Add(idEntry);

                // Adjustment type
                var adjustmentTypeLayout = new StackLayout();
                var autoComplete = new SfAutoComplete();
                RegisterName(nameScope, "autoComplete", autoComplete);
                // The picker lists AdjustmentTypesList by each item's Name and writes the chosen
                // item back to SelectedAdjustmentType. It is disabled whenever the view model's
                // IsEnabled is false.
                autoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "AdjustmentTypesList");
                autoComplete.DisplayMemberPath = "Name";
                autoComplete.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                autoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedAdjustmentType", BindingMode.TwoWay);
                autoComplete.Style = (Style)GetStaticResource("SfAutoCompleteStyle");
                autoComplete.SetValue(SfAutoComplete.WatermarkProperty, "Adjustment Type");
                // The SelectionChanged event is forwarded to AdjustmentTypeChangeCommand, so the
                // view model learns of a pick through the command as well as through the two-way
                // SelectedItem binding.
                var adjustmentTypeChanged = new EventToCommandBehavior();
                adjustmentTypeChanged.SetBinding(EventToCommandBehavior.CommandProperty, "AdjustmentTypeChangeCommand");
                adjustmentTypeChanged.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                autoComplete.Behaviors.Add(adjustmentTypeChanged);

                // CreateItemNameTemplate is passed as a factory and invoked to build the view for
                // each suggestion item.
                autoComplete.SetValue(SfAutoComplete.ItemTemplateProperty, new DataTemplate(CreateItemNameTemplate));
                adjustmentTypeLayout.Children.Add(autoComplete);

                // The error label binds twice to the ValidationErrors entry keyed by
                // AdjustmentTypeId. One converter decides whether the label shows and the other
                // picks its text. The autocomplete is not wrapped in an input layout, so its error
                // appears as a separate label below it.
                var adjustmentTypeError = new Label();
                adjustmentTypeError.SetBinding(VisualElement.IsVisibleProperty, new Binding("InventoryAdjustment.ValidationErrors[AdjustmentTypeId]",
                    converter: (IValueConverter)GetStaticResource("ValidPropertyConverter")));
                adjustmentTypeError.Style = (Style)GetStaticResource("AutoCompleteValidationStyle");
                adjustmentTypeError.SetBinding(Label.TextProperty, new Binding("InventoryAdjustment.ValidationErrors[AdjustmentTypeId]",
                    converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter")));
                adjustmentTypeError.TextColor = Color.Red;
                adjustmentTypeLayout.Children.Add(adjustmentTypeError);
                form.Children.Add(adjustmentTypeLayout);

                // Series and number
                var seriesNumberGrid = new Grid { RowSpacing = 0d };
                // Star widths split the row in proportion 35 to 65; on a form 400 units wide the
                // series cell gets 140 and the number cell 260.
                seriesNumberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });
                seriesNumberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) });

                var seriesCell = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(seriesCell, 0);
                Grid.SetColumn(seriesCell, 0);
                var seriesLayout = new SfTextInputLayout();
                // Like the number, date and reference fields, series shows errors through the
                // input layout itself. HasError comes from ValidPropertyConverter and ErrorText
                // from FirstValidationErrorConverter, both on ValidationErrors[Series].
                seriesLayout.SetValue(SfTextInputLayout.ErrorColorProperty, Color.Red);
                seriesLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("InventoryAdjustment.ValidationErrors[Series]",
                    converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter")));
                seriesLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("InventoryAdjustment.ValidationErrors[Series]",
                    converter: (IValueConverter)GetStaticResource("ValidPropertyConverter")));
                seriesLayout.SetValue(SfTextInputLayout.HintProperty, "Series");
                // Unlike the other input layouts, this one is set enabled as a fixed value rather
                // than bound to IsEnabled.
                seriesLayout.SetValue(SfTextInputLayout.IsEnabledProperty, true);
                seriesLayout.Style = (Style)GetStaticResource("sftextInputLayoutStyle");
                var seriesComboBox = new SfComboBox();
                seriesComboBox.SetBinding(SfComboBox.DataSourceProperty, "SeriesList");
                // Selection travels two-way to SelectedSeries, while the combo's text is bound to
                // the adjustment's Series. SelectionChanged is also routed to SeriesChangeCommand.
                seriesComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedSeries", BindingMode.TwoWay);
                seriesComboBox.Style = (Style)GetStaticResource("SfComboBoxStyle");
                seriesComboBox.SetBinding(SfComboBox.TextProperty, "InventoryAdjustment.Series");
                var seriesChanged = new EventToCommandBehavior();
                seriesChanged.SetBinding(EventToCommandBehavior.CommandProperty, "SeriesChangeCommand");
                seriesChanged.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                seriesComboBox.Behaviors.Add(seriesChanged);
                seriesLayout.SetValue(SfTextInputLayout.InputViewProperty, seriesComboBox);
                seriesCell.Children.Add(seriesLayout);
                seriesNumberGrid.Children.Add(seriesCell);

                var numberCell = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(numberCell, 0);
                Grid.SetColumn(numberCell, 1);
                var numberLayout = new SfTextInputLayout();
                numberLayout.SetValue(SfTextInputLayout.ErrorColorProperty, Color.Red);
                numberLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("InventoryAdjustment.ValidationErrors[Number]",
                    converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter")));
                numberLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("InventoryAdjustment.ValidationErrors[Number]",
                    converter: (IValueConverter)GetStaticResource("ValidPropertyConverter")));
                // The hint calls the number generated, yet the entry writes typed text back to
                // InventoryAdjustment.Number two-way whenever the layout is enabled.
                numberLayout.SetValue(SfTextInputLayout.HintProperty, "Auto Generated Number");
                numberLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                numberLayout.Style = (Style)GetStaticResource("sftextInputLayoutStyle");
                var number = new Entry();
                // Registered in the tree's name scope, with StyleId set to the same name unless
                // one is already present.
                RegisterName(nameScope, "number", number);
                number.Style = (Style)GetStaticResource("EntryStyle");
                number.SetBinding(Entry.TextProperty, "InventoryAdjustment.Number", BindingMode.TwoWay);
                numberLayout.SetValue(SfTextInputLayout.InputViewProperty, number);
                numberCell.Children.Add(numberLayout);
                seriesNumberGrid.Children.Add(numberCell);
                form.Children.Add(seriesNumberGrid);

                // Date
                var dateLayout = new SfTextInputLayout();
                dateLayout.SetValue(SfTextInputLayout.ErrorColorProperty, Color.Red);
                dateLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("InventoryAdjustment.ValidationErrors[Date]",
                    converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter")));
                dateLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("InventoryAdjustment.ValidationErrors[Date]",
                    converter: (IValueConverter)GetStaticResource("ValidPropertyConverter")));
                dateLayout.SetValue(SfTextInputLayout.HintProperty, "Date");
                dateLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                dateLayout.Style = (Style)GetStaticResource("sftextInputLayoutStyle");
                var datePicker = new DatePicker();
                // Date is bound two-way to the adjustment's Date, and the NullableDatePicker style
                // is fetched from application resources like every other style here.
                datePicker.SetBinding(DatePicker.DateProperty, "InventoryAdjustment.Date", BindingMode.TwoWay);
                datePicker.Style = (Style)GetStaticResource("NullableDatePicker");
                dateLayout.SetValue(SfTextInputLayout.InputViewProperty, datePicker);
                form.Children.Add(dateLayout);

                // Reference
                var referenceLayout = new SfTextInputLayout();
                referenceLayout.SetValue(SfTextInputLayout.ErrorColorProperty, Color.Red);
                referenceLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("InventoryAdjustment.ValidationErrors[Reference]",
                    converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter")));
                referenceLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("InventoryAdjustment.ValidationErrors[Reference]",
                    converter: (IValueConverter)GetStaticResource("ValidPropertyConverter")));
                referenceLayout.SetValue(SfTextInputLayout.HintProperty, "Reference");
                referenceLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                referenceLayout.Style = (Style)GetStaticResource("sftextInputLayoutStyle");
                var reference = new Entry();
                RegisterName(nameScope, "reference", reference);
                reference.Style = (Style)GetStaticResource("EntryStyle");
                reference.SetBinding(Entry.TextProperty, "InventoryAdjustment.Reference", BindingMode.TwoWay);
                referenceLayout.SetValue(SfTextInputLayout.InputViewProperty, reference);
                form.Children.Add(referenceLayout);

                // Master group
                var masterGroupLayout = new SfTextInputLayout();
                // The master group section has no ValidationErrors binding. Its hint text comes
                // from MasterGroupCaption and its visibility from MasterGroupEnable.
                masterGroupLayout.SetBinding(SfTextInputLayout.HintProperty, "MasterGroupCaption");
                masterGroupLayout.SetBinding(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                masterGroupLayout.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
                masterGroupLayout.Style = (Style)GetStaticResource("sftextInputLayoutStyle");
                var comboBox3 = new SfComboBox();
                RegisterName(nameScope, "comboBox3", comboBox3);
                comboBox3.SetBinding(SfComboBox.DataSourceProperty, "MasterGroupsList");
                comboBox3.SetValue(SfComboBox.DisplayMemberPathProperty, "Name");
                // MasterGroupEnable drives the combo's enabled state and visibility as well as the
                // layout's visibility, so the whole section disappears when it is false.
                comboBox3.SetBinding(VisualElement.IsEnabledProperty, "MasterGroupEnable");
                comboBox3.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
                comboBox3.SetBinding(SfComboBox.SelectedItemProperty, "SelectedMasterGroup", BindingMode.TwoWay);
                comboBox3.Style = (Style)GetStaticResource("SfComboBoxStyle");
                var masterGroupChanged = new EventToCommandBehavior();
                masterGroupChanged.SetBinding(EventToCommandBehavior.CommandProperty, "MasterGroupChangeCommand");
                masterGroupChanged.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
                comboBox3.Behaviors.Add(masterGroupChanged);
                masterGroupLayout.SetValue(SfTextInputLayout.InputViewProperty, comboBox3);
                form.Children.Add(masterGroupLayout);

                // Master group errors use their own pair of view model properties instead of the
                // converter pair used by the other fields: MasterGroupValidateToggle sets
                // visibility and MasterGroupValidateLabel sets the text.
                var masterGroupError = new Label { FontSize = 12d };
                masterGroupError.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupValidateToggle");
                masterGroupError.SetBinding(Label.TextProperty, "MasterGroupValidateLabel");
                masterGroupError.TextColor = Color.Red;
                form.Children.Add(masterGroupError);

                // Detail button
                var detailButton = new SfButton();
                // Border color is bound two-way to InventoryAdjustmentDetailButtonBorderColor.
                detailButton.SetBinding(SfButton.BorderColorProperty, "InventoryAdjustmentDetailButtonBorderColor", BindingMode.TwoWay);
                detailButton.SetBinding(SfButton.CommandProperty, "InventoryAdjustmentDetailCommand");
                // Both the enabled state and the visibility follow IsEnabled, so when the form is
                // disabled the button is hidden rather than greyed out.
                detailButton.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay);
                detailButton.SetBinding(VisualElement.IsVisibleProperty, "IsEnabled");
                detailButton.Style = (Style)GetStaticResource("SfDetailButton");
                detailButton.SetValue(SfButton.TextProperty, "Add Product Detail");
                form.Children.Add(detailButton);

                // The stack gets its children in top-to-bottom display order before being placed
                // in the grid, and the finished tree is returned as the template content.
                grid.Children.Add(form);
                scrollView.Content = grid;
                return scrollView;
            }

            /// <summary>
            /// Registers the element under the name in the given scope. The name is copied into
            /// StyleId only while StyleId is still null, so an existing StyleId is kept.
            /// </summary>
            private static void RegisterName(INameScope nameScope, string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// Resolves a resource key in the application resources. A key found nowhere throws
            /// KeyNotFoundException, so every style and converter key used above must exist there.
            /// </summary>
            private object GetStaticResource(string key)
            {
                // Only the application-level resource dictionary is searched; page and element
                // resources are not consulted. A null Application.Current or null Resources falls
                // through to the throw.
                if (Application.Current != null && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out object applicationValue))
                {
                    return applicationValue;
                }
                // The message includes the key, so a missing style or converter can be identified
                // from the exception alone.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
