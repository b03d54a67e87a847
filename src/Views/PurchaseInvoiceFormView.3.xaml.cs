/*
 * Builds two small control trees for a purchase-invoice form page on request. One is a horizontal
 * row holding a name label. The other is a list cell with a green name label and an attachment
 * button. Each builder needs its parentValues array set before its LoadDataTemplate method runs.
 * That array is appended after the builder's own new elements, so that value converters and name
 * references can reach outward to the enclosing objects. Every call creates fresh controls, a
 * fresh name scope and fresh service providers, so two results share nothing except the parent
 * array.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Xamarin.Forms.Internals;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using Xamarin.Forms.Xaml.Internals;

namespace LorroTix.Views
{
    [global::Xamarin.Forms.Xaml.XamlFilePath("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PurchaseInvoiceFormView : global::Xamarin.Forms.ContentPage
    {
        private sealed partial class dr
        {
            /// <summary>
            /// Produces the single-label row. Its only state is the two fields below, which
            /// LoadDataTemplate reads each time it runs.
            /// </summary>
            internal sealed class ds
            {
                /// <summary>
                /// Objects of the surrounding tree, copied after this builder's own elements into
                /// the parent list. It must be non-null before LoadDataTemplate runs, because its
                /// Length is read without a check.
                /// </summary>
                internal object[] parentValues;

                internal PurchaseInvoiceFormView root;
                public ds()
                {
                }
                /// <summary>
                /// Builds a StackLayout holding one Label and returns the layout typed as object.
                /// All elements are created first, then their properties are set, and the label is
                /// added to the layout's children last.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    global::Xamarin.Forms.Xaml.BindingExtension bindingextension = null;
                    // Each element is created inside RegisterSourceInfo so visual diagnostics can
                    // map it back to its location in the page's XAML file. The binding extension
                    // is registered the same way even though it is not drawn.
                    VisualDiagnostics.RegisterSourceInfo(bindingextension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 133, 65);
                    global::Xamarin.Forms.Label label = null;
                    VisualDiagnostics.RegisterSourceInfo(label = new global::Xamarin.Forms.Label(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 130, 62);
                    global::Xamarin.Forms.StackLayout stackLayout = null;
                    VisualDiagnostics.RegisterSourceInfo(stackLayout = new global::Xamarin.Forms.StackLayout(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 129, 58);
                    // A new NameScope on each call is attached to the layout. The row registers no
                    // names, so this scope only serves the value-target provider built below.
                    var nameScope = new global::Xamarin.Forms.Internals.NameScope();
                    NameScope.SetNameScope(stackLayout, nameScope);
                    ((global::Xamarin.Forms.BindableObject)stackLayout).SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(2d, 0d, 0d, 2d));
                    ((global::Xamarin.Forms.BindableObject)stackLayout).SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
                    ((global::Xamarin.Forms.BindableObject)label).SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(10d, 0d, 0d, 0d));
                    global::Xamarin.Forms.Label part_label = label;
                    global::Xamarin.Forms.BindableProperty fontSizeProperty = global::Xamarin.Forms.Label.FontSizeProperty;
                    global::Xamarin.Forms.FontSizeConverter fontSizeConverter = new global::Xamarin.Forms.FontSizeConverter();
                    // The size is given as text to FontSizeConverter rather than set as a double,
                    // because that converter also accepts named sizes. A plain numeric string like
                    // this one becomes 18.0.
                    string invariantString = "18";
                    XamlServiceProvider xamlServiceProvider = new XamlServiceProvider();
                    XamlServiceProvider intoXamlServiceProvider = xamlServiceProvider;
                    Type serviceType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
                    int surrogateLength;
                    // The parent list is [label, stackLayout, then every entry of parentValues].
                    // For example, with three parent values the array has 5 slots: label at 0,
                    // stackLayout at 1 and the parents at 2 to 4. A null parentValues throws here.
                    object[] parentList = new object[(surrogateLength = parentValues.Length) + 2];
                    global::System.Array.Copy(parentValues, 0, parentList, 2, surrogateLength);
                    parentList[0] = label;
                    parentList[1] = stackLayout;
                    // The provider reports the label as the target object and FontSizeProperty as
                    // the target property, so the converter knows which property it is producing a
                    // value for.
                    var simpleValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(parentList, global::Xamarin.Forms.Label.FontSizeProperty, nameScope);
                    object value = simpleValueTargetProvider;
                    intoXamlServiceProvider.Add(serviceType, (global::System.Object)value);
                    // The same provider is also registered as IReferenceProvider, so lookups by
                    // name can walk the parent list built above.
                    xamlServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), value);
                    XamlServiceProvider intoXamlServiceProvider1 = xamlServiceProvider;
                    Type serviceType1 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
                    // The prefix table repeats the page's xmlns declarations so the type resolver
                    // can map prefixed type names to CLR namespaces and assemblies. It is rebuilt
                    // on every call.
                    XmlNamespaceResolver xmlNamespaceResolver = new XmlNamespaceResolver();
                    xmlNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
                    xmlNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                    xmlNamespaceResolver.Add("autocomplete", "clr-namespace:Syncfusion.SfAutoComplete.XForms;assembly=Syncfusion.SfAutoComplete.XForms");
                    xmlNamespaceResolver.Add("behaviors", "clr-namespace:LorroTix.Behaviors");
                    xmlNamespaceResolver.Add("button", "clr-namespace:Syncfusion.XForms.Buttons;assembly=Syncfusion.Buttons.XForms");
                    xmlNamespaceResolver.Add("cards", "clr-namespace:Syncfusion.XForms.Cards;assembly=Syncfusion.Cards.XForms");
                    xmlNamespaceResolver.Add("combobox", "clr-namespace:Syncfusion.XForms.ComboBox;assembly=Syncfusion.SfComboBox.XForms");
                    xmlNamespaceResolver.Add("controls", "clr-namespace:LorroTix.Controls");
                    xmlNamespaceResolver.Add("extension", "clr-namespace:LorroTix.Extensions");
                    xmlNamespaceResolver.Add("inputLayout", "clr-namespace:Syncfusion.XForms.TextInputLayout;assembly=Syncfusion.Core.XForms");
                    xmlNamespaceResolver.Add("listview", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
                    xmlNamespaceResolver.Add("popuplayout", "clr-namespace:Syncfusion.XForms.PopupLayout;assembly=Syncfusion.SfPopupLayout.XForms");
                    xmlNamespaceResolver.Add("syncfusion", "clr-namespace:Syncfusion.SfDataGrid.XForms;assembly=Syncfusion.SfDataGrid.XForms");
                    // The resolver takes this class's own assembly as the default for prefixes
                    // that name no assembly, such as "controls", "behaviors" and "extension".
                    intoXamlServiceProvider1.Add(serviceType1, new XamlTypeResolver(xmlNamespaceResolver, typeof(PurchaseInvoiceFormView.dr.ds).GetTypeInfo().Assembly));
                    // Line info is attached so a conversion error can point at the XAML source
                    // position of the font-size attribute.
                    xamlServiceProvider.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(132, 65)));
                    ((global::Xamarin.Forms.BindableObject)part_label).SetValue(fontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter)fontSizeConverter).ConvertFromInvariantString(invariantString, xamlServiceProvider));
                    // Binds the label text to a Name property on whatever binding context the row
                    // receives. No Source is set, so the binding follows the inherited
                    // BindingContext.
                    bindingextension.Path = "Name";
                    // ProvideValue gets null because this extension builds its Binding only from
                    // its own properties. That is why Path has to be assigned before this call.
                    global::Xamarin.Forms.BindingBase bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingextension).ProvideValue(null);
                    ((global::Xamarin.Forms.BindableObject)label).SetBinding(global::Xamarin.Forms.Label.TextProperty, bindingBase);
                    ((global::Xamarin.Forms.BindableObject)label).SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Black);
                    ((global::Xamarin.Forms.BindableObject)label).SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                    ((global::Xamarin.Forms.BindableObject)label).SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 500d);
                    ((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)stackLayout).Children.Add(label);
                    // The layout is the root of the new tree. The label was only reachable through
                    // it, and that happens once the Children.Add above has run.
                    return stackLayout;
                }
            }
            /// <summary>
            /// Produces a list cell with a two-column grid: a label on the left and an attachment
            /// button on the right. The button's click is turned into a command found on the
            /// binding context of a list view named attachmentListView.
            /// </summary>
            internal sealed class dt
            {
                /// <summary>
                /// Copied into the parent list after this builder's five own entries. It must be
                /// non-null before LoadDataTemplate runs, since its Length is read without a check.
                /// </summary>
                internal object[] parentValues;

                internal PurchaseInvoiceFormView root;
                public dt()
                {
                }
                /// <summary>
                /// Creates all objects first, then the name scope, then grid rows and columns, the
                /// label, the button and its behavior wiring. It returns the ViewCell once the grid
                /// has been set as its View.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    global::Xamarin.Forms.RowDefinition rowDefinition = null;
                    VisualDiagnostics.RegisterSourceInfo(rowDefinition = new global::Xamarin.Forms.RowDefinition(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 341, 74);
                    global::Xamarin.Forms.ColumnDefinition columnDefinition = null;
                    VisualDiagnostics.RegisterSourceInfo(columnDefinition = new global::Xamarin.Forms.ColumnDefinition(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 344, 74);
                    global::Xamarin.Forms.ColumnDefinition columnDefinition1 = null;
                    VisualDiagnostics.RegisterSourceInfo(columnDefinition1 = new global::Xamarin.Forms.ColumnDefinition(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 345, 74);
                    global::Xamarin.Forms.Xaml.BindingExtension bindingextension = null;
                    VisualDiagnostics.RegisterSourceInfo(bindingextension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 351, 73);
                    global::Xamarin.Forms.Label label = null;
                    VisualDiagnostics.RegisterSourceInfo(label = new global::Xamarin.Forms.Label(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 347, 70);
                    global::Xamarin.Forms.Xaml.ReferenceExtension referenceExtension = null;
                    VisualDiagnostics.RegisterSourceInfo(referenceExtension = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 363, 81);
                    global::Xamarin.Forms.Xaml.BindingExtension bindingextension1 = null;
                    VisualDiagnostics.RegisterSourceInfo(bindingextension1 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 363, 81);
                    global::Xamarin.Forms.Xaml.BindingExtension bindingextension2 = null;
                    VisualDiagnostics.RegisterSourceInfo(bindingextension2 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 364, 81);
                    global::LorroTix.Behaviors.EventToCommandBehavior eventToCommandBehavior = null;
                    // The behavior starts as a plain object. It is configured further down and
                    // only then added to the button's Behaviors collection.
                    VisualDiagnostics.RegisterSourceInfo(eventToCommandBehavior = new global::LorroTix.Behaviors.EventToCommandBehavior(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 362, 78);
                    global::Syncfusion.XForms.Buttons.SfButton sfButton = null;
                    VisualDiagnostics.RegisterSourceInfo(sfButton = new global::Syncfusion.XForms.Buttons.SfButton(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 355, 70);
                    global::Xamarin.Forms.Grid grid = null;
                    // The grid gets one Auto row and two star columns of 0.9* and 0.1*, which
                    // split the width left after padding 9:1. For example, a 200-wide grid minus 2
                    // padding on each side leaves 196, giving 176.4 for the label and 19.6 for the
                    // button.
                    VisualDiagnostics.RegisterSourceInfo(grid = new global::Xamarin.Forms.Grid(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 339, 66);
                    global::Xamarin.Forms.ViewCell viewCell = null;
                    VisualDiagnostics.RegisterSourceInfo(viewCell = new global::Xamarin.Forms.ViewCell(), new global::System.Uri("Views\\PurchaseInvoice\\PurchaseInvoiceFormView.xaml" + ";assembly=" + "LorroTix", global::System.UriKind.RelativeOrAbsolute), 338, 62);
                    // A new scope for each cell lets every row register the name "btnAttachment"
                    // without clashing with other rows or with the page.
                    var nameScope = new global::Xamarin.Forms.Internals.NameScope();
                    NameScope.SetNameScope(viewCell, nameScope);
                    // Only the button is registered in this scope. The referenced name
                    // attachmentListView is not, so that lookup has to be satisfied by the copied
                    // parent objects.
                    nameScope.RegisterName("btnAttachment", sfButton);
                    // StyleId takes the registered name only when nothing has assigned one yet, so
                    // an existing StyleId is kept.
                    if (((global::Xamarin.Forms.Element)sfButton).StyleId == null)
                        ((global::Xamarin.Forms.Element)sfButton).StyleId = "btnAttachment";
                    ((global::Xamarin.Forms.BindableObject)grid).SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(1d));
                    ((global::Xamarin.Forms.BindableObject)grid).SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(2d));
                    ((global::Xamarin.Forms.BindableObject)rowDefinition).SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                    ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.RowDefinition>)((global::Xamarin.Forms.BindableObject)grid).GetValue(global::Xamarin.Forms.Grid.RowDefinitionsProperty)).Add(rowDefinition);
                    ((global::Xamarin.Forms.BindableObject)columnDefinition).SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("0.9*"));
                    ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)((global::Xamarin.Forms.BindableObject)grid).GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add(columnDefinition);
                    ((global::Xamarin.Forms.BindableObject)columnDefinition1).SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("0.1*"));
                    ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)((global::Xamarin.Forms.BindableObject)grid).GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add(columnDefinition1);
                    ((global::Xamarin.Forms.BindableObject)label).SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                    ((global::Xamarin.Forms.BindableObject)label).SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                    ((global::Xamarin.Forms.BindableObject)label).SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                    // The label binds to Name on the cell's binding context and is drawn green,
                    // unlike the black label of the single-label row.
                    bindingextension.Path = "Name";
                    // This binding has no Source, so it follows the cell's inherited
                    // BindingContext, the item the row represents.
                    global::Xamarin.Forms.BindingBase bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingextension).ProvideValue(null);
                    ((global::Xamarin.Forms.BindableObject)label).SetBinding(global::Xamarin.Forms.Label.TextProperty, bindingBase);
                    ((global::Xamarin.Forms.BindableObject)label).SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Green);
                    ((global::Xamarin.Forms.BindableObject)label).SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                    ((global::System.Collections.Generic.ICollection<global::Xamarin.Forms.View>)grid.Children).Add(label);
                    ((global::Xamarin.Forms.BindableObject)sfButton).SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                    ((global::Xamarin.Forms.BindableObject)sfButton).SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                    ((global::Xamarin.Forms.BindableObject)sfButton).SetValue(global::Syncfusion.XForms.Buttons.SfButton.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
                    ((global::Xamarin.Forms.BindableObject)sfButton).SetValue(global::Syncfusion.XForms.Buttons.SfButton.BackgroundImageProperty, new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("toolbar.png"));
                    // Names the element the attachment command is taken from. The name is resolved
                    // below through the providers, not through this cell's scope alone.
                    referenceExtension.Name = "attachmentListView";
                    global::Xamarin.Forms.Xaml.ReferenceExtension referenceExtension1 = referenceExtension;
                    XamlServiceProvider xamlServiceProvider = new XamlServiceProvider();
                    XamlServiceProvider intoXamlServiceProvider = xamlServiceProvider;
                    Type serviceType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
                    int surrogateLength;
                    // The parent list is [bindingextension1, behavior, button, grid, cell, then
                    // every entry of parentValues]. With two parent values the array has 7 slots,
                    // and the parents sit at 5 and 6. None of the first five registers
                    // attachmentListView, so the name must be found through the copied parents.
                    object[] parentList = new object[(surrogateLength = parentValues.Length) + 5];
                    global::System.Array.Copy(parentValues, 0, parentList, 5, surrogateLength);
                    parentList[0] = bindingextension1;
                    parentList[1] = eventToCommandBehavior;
                    parentList[2] = sfButton;
                    parentList[3] = grid;
                    parentList[4] = viewCell;
                    // The target property is BindingExtension.Source, fetched by reflection. It is
                    // a plain CLR property of a markup extension, not a bindable property.
                    var simpleValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(parentList, typeof(global::Xamarin.Forms.Xaml.BindingExtension).GetRuntimeProperty("Source"), nameScope);
                    object value = simpleValueTargetProvider;
                    intoXamlServiceProvider.Add(serviceType, (global::System.Object)value);
                    xamlServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), value);
                    XamlServiceProvider intoXamlServiceProvider1 = xamlServiceProvider;
                    Type serviceType1 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
                    XmlNamespaceResolver xmlNamespaceResolver = new XmlNamespaceResolver();
                    xmlNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
                    xmlNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                    xmlNamespaceResolver.Add("autocomplete", "clr-namespace:Syncfusion.SfAutoComplete.XForms;assembly=Syncfusion.SfAutoComplete.XForms");
                    xmlNamespaceResolver.Add("behaviors", "clr-namespace:LorroTix.Behaviors");
                    xmlNamespaceResolver.Add("button", "clr-namespace:Syncfusion.XForms.Buttons;assembly=Syncfusion.Buttons.XForms");
                    xmlNamespaceResolver.Add("cards", "clr-namespace:Syncfusion.XForms.Cards;assembly=Syncfusion.Cards.XForms");
                    xmlNamespaceResolver.Add("combobox", "clr-namespace:Syncfusion.XForms.ComboBox;assembly=Syncfusion.SfComboBox.XForms");
                    xmlNamespaceResolver.Add("controls", "clr-namespace:LorroTix.Controls");
                    xmlNamespaceResolver.Add("extension", "clr-namespace:LorroTix.Extensions");
                    xmlNamespaceResolver.Add("inputLayout", "clr-namespace:Syncfusion.XForms.TextInputLayout;assembly=Syncfusion.Core.XForms");
                    xmlNamespaceResolver.Add("listview", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
                    xmlNamespaceResolver.Add("popuplayout", "clr-namespace:Syncfusion.XForms.PopupLayout;assembly=Syncfusion.SfPopupLayout.XForms");
                    xmlNamespaceResolver.Add("syncfusion", "clr-namespace:Syncfusion.SfDataGrid.XForms;assembly=Syncfusion.SfDataGrid.XForms");
                    intoXamlServiceProvider1.Add(serviceType1, new XamlTypeResolver(xmlNamespaceResolver, typeof(PurchaseInvoiceFormView.dr.dt).GetTypeInfo().Assembly));
                    xamlServiceProvider.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(363, 81)));
                    // Resolves the name through the IReferenceProvider registered above, which
                    // walks the parent list from the innermost entry outward.
                    object value1 = referenceExtension1.ProvideValue(xamlServiceProvider);
                    // Sets the binding source to the list view object itself. Source and Path must
                    // both be assigned before ProvideValue, which reads them to build the Binding.
                    bindingextension1.Source = value1;
                    // The path goes through the list view's BindingContext, so the command comes
                    // from the list's own context rather than from the row item.
                    bindingextension1.Path = "BindingContext.AttachmentOptions";
                    // ProvideValue again needs no service provider, because the Source was already
                    // resolved into an object above.
                    global::Xamarin.Forms.BindingBase bindingBase1 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingextension1).ProvideValue(null);
                    ((global::Xamarin.Forms.BindableObject)eventToCommandBehavior).SetBinding(global::LorroTix.Behaviors.EventToCommandBehavior.CommandProperty, bindingBase1);
                    // Path "." binds the command parameter to the cell's binding context itself,
                    // so the command receives the row's item. The behavior is then given "Clicked"
                    // as the name of the event to watch.
                    bindingextension2.Path = ".";
                    global::Xamarin.Forms.BindingBase bindingBase2 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingextension2).ProvideValue(null);
                    ((global::Xamarin.Forms.BindableObject)eventToCommandBehavior).SetBinding(global::LorroTix.Behaviors.EventToCommandBehavior.CommandParameterProperty, bindingBase2);
                    ((global::Xamarin.Forms.BindableObject)eventToCommandBehavior).SetValue(global::LorroTix.Behaviors.EventToCommandBehavior.EventNameProperty, "Clicked");
                    ((global::System.Collections.Generic.ICollection<global::Xamarin.Forms.Behavior>)((global::Xamarin.Forms.BindableObject)sfButton).GetValue(global::Xamarin.Forms.VisualElement.BehaviorsProperty)).Add(eventToCommandBehavior);
                    ((global::System.Collections.Generic.ICollection<global::Xamarin.Forms.View>)grid.Children).Add(sfButton);
                    // The grid becomes the cell's content only after both children have been
                    // added. Each call returns a new cell with its own button, behavior and
                    // bindings.
                    viewCell.View = grid;
                    return viewCell;
                }
            }
        }
        private sealed partial class du
        {
            /// <summary>
            /// Has the same two fields as the two builders above: the parent objects and the owning
            /// page instance.
            /// </summary>
            internal object[] parentValues;

            internal PurchaseInvoiceFormView root;
            public du()
            {
            }
        }
    }
}
