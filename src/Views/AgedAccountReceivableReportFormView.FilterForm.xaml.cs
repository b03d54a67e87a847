/*
 * Builds in code the filter popup content for the aged accounts receivable report form. The
 * content is a scroll view around a four-row grid holding a branch token picker, a customer
 * category combo box and a master group combo box. Every binding is a bare path, so it resolves
 * against whatever binding context the popup passes down. LoadDataTemplate creates and wires each
 * control, and it resolves styles and converters through FindStaticResource. That lookup tries the
 * explicit ancestor chain nearest-first, then root, then the application's resources, and reaches
 * each dictionary through TryFindResource.
 */
using System;
using System.Collections.Generic;
using Syncfusion.XForms.TextInputLayout;
using LorroTix.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SfAutoComplete = Syncfusion.SfAutoComplete.XForms.SfAutoComplete;
using SfComboBox = Syncfusion.XForms.ComboBox.SfComboBox;

namespace LorroTix.Views {
    public partial class AgedAccountReceivableReportFormView {

        private sealed partial class PopupContentTemplate {

            // The page, whose resources FindStaticResource looks in after the template's own
            // elements.
            internal object root;

            /// <summary>
            /// Each call builds a fresh tree and caches nothing, so the controls of one load are
            /// never shared with another.
            /// </summary>
            internal object LoadDataTemplate() {
                var scrollView = new ScrollView();
                // The name scope is attached to the root of the returned tree, so "autoComplete1"
                // can be looked up by name from inside it.
                var nameScope = new NameScope();
                NameScope.SetNameScope(scrollView, nameScope);

                var mainGrid = new Grid {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(15, 20, 15, 0)
                };

                // The binding context sets the heights of rows 0 (branch) and 2 (master group),
                // while row 1 (category) is fixed at 60.
                var branchRow = new RowDefinition();
                branchRow.SetBinding(RowDefinition.HeightProperty, "BranchHeight");
                mainGrid.RowDefinitions.Add(branchRow);
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
                var masterGroupRow = new RowDefinition();
                masterGroupRow.SetBinding(RowDefinition.HeightProperty, "MasterGroupHeight");
                mainGrid.RowDefinitions.Add(masterGroupRow);

                // No control is placed in this fourth row, so it only adds platform-specific space
                // below the master group. Other platforms get default(GridLength), the struct's
                // zero value.
                GridLength lastRowHeight;
                switch (Device.RuntimePlatform) {
                    case Device.Android:
                    case Device.iOS:
                        lastRowHeight = new GridLength(55);
                        break;
                    case Device.UWP:
                        lastRowHeight = new GridLength(75);
                        break;
                    default:
                        lastRowHeight = default(GridLength);
                        break;
                }
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = lastRowHeight });

                // Branch selection
                var branchGrid = new Grid();
                Grid.SetRow(branchGrid, 0);
                // Visibility is bound to EnableBranch here and again on the auto-complete itself,
                // so both the cell and the control follow the same flag.
                branchGrid.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");
                var branchStack = new StackLayout();

                var autoComplete = new SfAutoComplete {
                    MultiSelectMode = Syncfusion.SfAutoComplete.XForms.MultiSelectMode.Token,
                    TokensWrapMode = Syncfusion.SfAutoComplete.XForms.TokensWrapMode.None,
                    IsSelectedItemsVisibleInDropDown = false,
                    DropDownItemHeight = 40,
                    MaximumDropDownHeight = 150,
                    Watermark = "Branches"
                };
                ((INameScope)nameScope).RegisterName("autoComplete1", autoComplete);
                // RegisterName does not touch StyleId, so the registered name is copied into it
                // only when StyleId is still unset, and an existing value is kept.
                if (autoComplete.StyleId == null) {
                    autoComplete.StyleId = "autoComplete1";
                }
                autoComplete.SetBinding(VisualElement.IsVisibleProperty, "EnableBranch");
                autoComplete.SetBinding(SfAutoComplete.DataSourceProperty, "BranchList");
                autoComplete.DisplayMemberPath = "Name";
                // SelectedItem and SelectedIndices are both two-way, so in token mode the binding
                // context receives the selection in both forms.
                autoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, "SelectedBranch", BindingMode.TwoWay);
                autoComplete.SetBinding(SfAutoComplete.SelectedIndicesProperty, "SelectedBranchIndices", BindingMode.TwoWay);
                // The ancestors are passed explicitly and nearest-first, autoComplete then
                // branchStack, branchGrid, mainGrid and scrollView. None of these has a parent
                // yet, so the chain cannot be found by walking Parent.
                autoComplete.Style = (Style)FindStaticResource("SfAutoCompleteStyle", autoComplete, branchStack, branchGrid, mainGrid, scrollView);

                autoComplete.ItemTemplate = CreateNameItemTemplate();
                branchStack.Children.Add(autoComplete);

                var branchValidationLabel = new Label {
                    FontSize = 12,
                    TextColor = Color.Red
                };
                // Visibility and text read the same ValidationErrors[BranchId] entry through two
                // converters: ValidPropertyConverter decides whether the label shows, and
                // FirstValidationErrorConverter supplies the message.
                branchValidationLabel.SetBinding(VisualElement.IsVisibleProperty, "AgedAccountReceivableParams.ValidationErrors[BranchId]",
                    converter: (IValueConverter)FindStaticResource("ValidPropertyConverter", branchValidationLabel, branchStack, branchGrid, mainGrid, scrollView));
                branchValidationLabel.Style = (Style)FindStaticResource("AutoCompleteValidationStyle", branchValidationLabel, branchStack, branchGrid, mainGrid, scrollView);
                branchValidationLabel.SetBinding(Label.TextProperty, "AgedAccountReceivableParams.ValidationErrors[BranchId]",
                    converter: (IValueConverter)FindStaticResource("FirstValidationErrorConverter", branchValidationLabel, branchStack, branchGrid, mainGrid, scrollView));
                branchStack.Children.Add(branchValidationLabel);

                branchGrid.Children.Add(branchStack);
                mainGrid.Children.Add(branchGrid);

                // Customer category selection
                var categoryGrid = new Grid();
                Grid.SetRow(categoryGrid, 1);
                // The category section has no IsVisible binding, so it is always shown in its
                // fixed 60-unit row.
                var categoryInputLayout = new SfTextInputLayout {
                    Hint = "Customer Category"
                };
                categoryInputLayout.Style = (Style)FindStaticResource("sftextInputLayoutStyle", categoryInputLayout, categoryGrid, mainGrid, scrollView);

                var categoryComboBox = new SfComboBox {
                    DisplayMemberPath = "Name"
                };
                categoryComboBox.SetBinding(SfComboBox.DataSourceProperty, "CustomerCategoryList");
                categoryComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedCustomerCategory", BindingMode.TwoWay);
                categoryComboBox.Style = (Style)FindStaticResource("SfComboBoxStyle", categoryComboBox, categoryInputLayout, categoryGrid, mainGrid, scrollView);
                // When the selection changes, the two-way SelectedItem binding updates and the
                // behavior also invokes CustomerCategoryChangeCommand, giving the binding context
                // a hook to react.
                var categoryChangeBehavior = new EventToCommandBehavior {
                    EventName = "SelectionChanged"
                };
                categoryChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "CustomerCategoryChangeCommand");
                categoryComboBox.Behaviors.Add(categoryChangeBehavior);

                // Because the combo box is set as InputView, the input layout draws its hint and
                // border around the combo box.
                categoryInputLayout.InputView = categoryComboBox;
                categoryGrid.Children.Add(categoryInputLayout);
                mainGrid.Children.Add(categoryGrid);

                // Master group selection
                var masterGroupGrid = new Grid();
                Grid.SetRow(masterGroupGrid, 2);
                // MasterGroupEnable drives visibility at three levels: this grid, the input layout
                // and the combo box.
                masterGroupGrid.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");

                var masterGroupInputLayout = new SfTextInputLayout();
                // The hint text comes from MasterGroupCaption rather than a literal, unlike the
                // category hint.
                masterGroupInputLayout.SetBinding(SfTextInputLayout.HintProperty, "MasterGroupCaption");
                masterGroupInputLayout.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
                masterGroupInputLayout.Style = (Style)FindStaticResource("sftextInputLayoutStyle", masterGroupInputLayout, masterGroupGrid, mainGrid, scrollView);

                var masterGroupComboBox = new SfComboBox();
                masterGroupComboBox.SetBinding(SfComboBox.DataSourceProperty, "MasterGroupsList");
                masterGroupComboBox.DisplayMemberPath = "Name";
                masterGroupComboBox.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupEnable");
                masterGroupComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedMasterGroup", BindingMode.TwoWay);
                masterGroupComboBox.Style = (Style)FindStaticResource("SfComboBoxStyle", masterGroupComboBox, masterGroupInputLayout, masterGroupGrid, mainGrid, scrollView);
                var masterGroupChangeBehavior = new EventToCommandBehavior {
                    EventName = "SelectionChanged"
                };
                masterGroupChangeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "MasterGroupChangeCommand");
                masterGroupComboBox.Behaviors.Add(masterGroupChangeBehavior);

                masterGroupInputLayout.InputView = masterGroupComboBox;
                masterGroupGrid.Children.Add(masterGroupInputLayout);

                var masterGroupValidationLabel = new Label {
                    FontSize = 12,
                    TextColor = Color.Red
                };
                // Unlike the branch label, this label does not read ValidationErrors:
                // MasterGroupValidateToggle and MasterGroupValidateLabel set its visibility and
                // text directly. No row is set on it, so it shares masterGroupGrid's single cell
                // with the input layout.
                masterGroupValidationLabel.SetBinding(VisualElement.IsVisibleProperty, "MasterGroupValidateToggle");
                masterGroupValidationLabel.SetBinding(Label.TextProperty, "MasterGroupValidateLabel");
                masterGroupGrid.Children.Add(masterGroupValidationLabel);

                mainGrid.Children.Add(masterGroupGrid);

                scrollView.Content = mainGrid;
                return scrollView;
            }

            /// <summary>
            /// Resolves a StaticResource the way XAML does: the given chain nearest-first, then
            /// root, then Application.Current.Resources. A key found nowhere throws
            /// KeyNotFoundException, so a misspelled style key fails while the template is loading,
            /// not at render time.
            /// </summary>
            private object FindStaticResource(string key, params object[] ancestors) {
                object value;
                // The || short-circuits, so root is searched only after every ancestor misses. For
                // example, a "SfComboBoxStyle" that is defined only in the page's Resources is
                // found on the second call.
                if (TryFindResource(key, ancestors, out value) || TryFindResource(key, new[] { root }, out value)) {
                    return value;
                }
                // Application.Current and its Resources are both checked for null before the
                // lookup, so a missing application falls through to the exception instead of a
                // NullReferenceException.
                var application = Application.Current;
                if (application != null
                    && application.Resources != null
                    && application.Resources.TryGetValue(key, out value)) {
                    return value;
                }
                // Every caller casts the result to Style or IValueConverter. A value found under
                // the key but of another type would therefore fail at the cast, not here.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }

            /// <summary>
            /// Skips candidates that are not VisualElements or have no Resources. A null array
            /// counts as not found.
            /// </summary>
            private static bool TryFindResource(string key, object[] candidates, out object value) {
                // The out value starts as null, so a false result always leaves it null, even when
                // no candidate is tried.
                value = null;
                if (candidates == null) {
                    return false;
                }
                foreach (var candidate in candidates) {
                    // A candidate that is null, such as an unset root, becomes null at the as-cast
                    // and is skipped like any other candidate that is not a VisualElement.
                    var provider = candidate as VisualElement;
                    if (provider != null && provider.Resources != null && provider.Resources.TryGetValue(key, out value)) {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
