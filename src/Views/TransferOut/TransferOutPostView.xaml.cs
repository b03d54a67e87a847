/*
 * Builds a transfer-out editing page entirely in code: a Syncfusion list of transfer detail lines
 * with swipe-to-delete and tap handling, a two-button confirmation popup, and toolbar items that
 * differ by platform. The constructor first calls InitializeComponent, which creates the list view
 * and the Confirmation popup. It then adds toolbar items whose command parameters capture that
 * popup. The list view calls LoadItemTemplate and CreateDeleteSwipeTemplate to build each row view
 * and each swipe view. Bindings without an explicit source, such as the title, the items source
 * and the list behaviors, resolve against the page's binding context.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Controls;
using Xamarin.Forms.Xaml.Internals;
using LorroTix.Models;
using LorroTix.Behaviors;
using listview = Syncfusion.ListView.XForms;
using popuplayout = Syncfusion.XForms.PopupLayout;

namespace LorroTix.Views.TransferOut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferOutPostView : ContentPage
    {
        /// <summary>
        /// Holds the page itself; InitializeComponent assigns it after registering the page under
        /// the same name in the name scope.
        /// </summary>
        private TransferOutPostView TransferOutForm;
        /// <summary>
        /// Created in InitializeComponent; the delete gesture in the swipe template binds through
        /// it to reach the page's binding context.
        /// </summary>
        private listview.SfListView listView;
        /// <summary>
        /// Ends up holding the template returned by CreateDeleteSwipeTemplate, which is the one the
        /// list view is given.
        /// </summary>
        private DataTemplate RightSwipeTemplate;
        /// <summary>
        /// Popup layout created in InitializeComponent and passed to several toolbar commands as
        /// their parameter, either alone or paired with an action name in a tuple.
        /// </summary>
        private popuplayout.SfPopupLayout Confirmation;

        /// <summary>
        /// Used as the Source of every command and visibility binding that the constructor attaches
        /// to toolbar items.
        /// </summary>
        public object NameEntry
        {
            get;
        }

        public TransferOutPostView()
        {
            // Must run before the switch because it creates Confirmation, which the bindings and
            // tuples below capture as command parameters; if the order were reversed, they would
            // capture the field's default null.
            InitializeComponent();

            // Only iOS and Android are handled; on any other platform the switch adds no toolbar
            // items at all.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // iOS gets a single primary icon button that passes the Confirmation popup to
                    // DisplayActionSheetCommand, instead of the list of overflow items that
                    // Android gets.
                    var PostActionButton = new BindableToolbarItem();
                    PostActionButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                    PostActionButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = Confirmation });
                    PostActionButton.IsVisible = true;
                    PostActionButton.IconImageSource = "toolbar.png";
                    PostActionButton.Order = ToolbarItemOrder.Primary;
                    ToolbarItems.Add(PostActionButton);
                    break;
                case Device.Android:
                    // Every Android item uses Secondary order, so it appears in the overflow menu,
                    // and each item's IsVisible is bound to a flag, so the menu shows only the
                    // actions whose flag is true.
                    var PostSaveandCloseButton = new BindableToolbarItem();
                    PostSaveandCloseButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    // A Binding with a Source and no Path yields the source itself, so the command
                    // parameter is the literal string "SaveAndClose"; the four save items share
                    // SaveCommand and differ only by this action name.
                    PostSaveandCloseButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndClose" });
                    PostSaveandCloseButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    PostSaveandCloseButton.Order = ToolbarItemOrder.Secondary;
                    PostSaveandCloseButton.Text = "Save And Close";

                    ToolbarItems.Add(PostSaveandCloseButton);

                    var PostSaveandNewButton = new BindableToolbarItem();
                    PostSaveandNewButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    PostSaveandNewButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndNew" });
                    PostSaveandNewButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    PostSaveandNewButton.Order = ToolbarItemOrder.Secondary;
                    PostSaveandNewButton.Text = "Save And New";
                    ToolbarItems.Add(PostSaveandNewButton);

                    var PostSaveandContinueEditButton = new BindableToolbarItem();
                    PostSaveandContinueEditButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    PostSaveandContinueEditButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndContinue" });
                    PostSaveandContinueEditButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    PostSaveandContinueEditButton.Order = ToolbarItemOrder.Secondary;
                    PostSaveandContinueEditButton.Text = "Save And Continue Edit";
                    ToolbarItems.Add(PostSaveandContinueEditButton);

                    var PostSaveandApproveButton = new BindableToolbarItem();
                    PostSaveandApproveButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    // The SaveAndApprove item passes a Tuple of the action name and the
                    // Confirmation popup, so SaveCommand receives a Tuple here rather than the
                    // plain string the other save items pass.
                    var parameterSaveandApprove = Tuple.Create<string, object>("SaveAndApprove", Confirmation);
                    PostSaveandApproveButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = parameterSaveandApprove });
                    PostSaveandApproveButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    PostSaveandApproveButton.Order = ToolbarItemOrder.Secondary;
                    PostSaveandApproveButton.Text = "Save And Approve";
                    ToolbarItems.Add(PostSaveandApproveButton);

                    var PostPendingButton = new BindableToolbarItem();
                    // No command parameter is bound here, so MarkAsPendingCommand is invoked
                    // without one.
                    PostPendingButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsPendingCommand" });
                    PostPendingButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowPendingOptionButton" });
                    PostPendingButton.Order = ToolbarItemOrder.Secondary;
                    PostPendingButton.Text = "Pending";
                    ToolbarItems.Add(PostPendingButton);

                    var PostApproveButton = new BindableToolbarItem();
                    PostApproveButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsApprovedCommand" });
                    PostApproveButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowOptionButton" });
                    // Approve passes the popup alone as its parameter, unlike Save And Approve,
                    // which wraps it in a tuple with a name.
                    PostApproveButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = Confirmation });
                    PostApproveButton.Order = ToolbarItemOrder.Secondary;
                    PostApproveButton.Text = "Approve";
                    ToolbarItems.Add(PostApproveButton);

                    var PostReviseButton = new BindableToolbarItem();
                    PostReviseButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    // This Revise item, shown by ShowReviseButton, goes through SaveCommand with a
                    // name-and-popup tuple, the same pattern as Save And Approve.
                    var parameterRevise = Tuple.Create<string, object>("Revise", Confirmation);
                    PostReviseButton.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = parameterRevise });
                    PostReviseButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowReviseButton" });
                    PostReviseButton.Order = ToolbarItemOrder.Secondary;
                    PostReviseButton.Text = "Revise";
                    ToolbarItems.Add(PostReviseButton);

                    // This second item also reads "Revise", but it runs OpenReviseCommand and
                    // shares ShowAfterApprovedButton with Void, so which Revise entry appears
                    // depends on which flag is true.
                    var PostOpenReviseButton = new BindableToolbarItem();
                    PostOpenReviseButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "OpenReviseCommand" });
                    PostOpenReviseButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
                    PostOpenReviseButton.Order = ToolbarItemOrder.Secondary;
                    PostOpenReviseButton.Text = "Revise";
                    ToolbarItems.Add(PostOpenReviseButton);

                    var PostVoidButton = new BindableToolbarItem();
                    PostVoidButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsVoidCommand" });
                    PostVoidButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowAfterApprovedButton" });
                    PostVoidButton.Order = ToolbarItemOrder.Secondary;
                    PostVoidButton.Text = "Void";
                    ToolbarItems.Add(PostVoidButton);

                    // Copy, Download PDF and Send all bind to ShowCopyPrintButton, so they appear
                    // and hide together.
                    var TransferOutSDKCopyButton = new BindableToolbarItem();
                    TransferOutSDKCopyButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "CopyTransferOutCommand" });
                    TransferOutSDKCopyButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    TransferOutSDKCopyButton.Order = ToolbarItemOrder.Secondary;
                    TransferOutSDKCopyButton.Text = "Copy";
                    ToolbarItems.Add(TransferOutSDKCopyButton);

                    var TransferOutSDKPDFButton = new BindableToolbarItem();
                    TransferOutSDKPDFButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
                    TransferOutSDKPDFButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    TransferOutSDKPDFButton.Order = ToolbarItemOrder.Secondary;
                    TransferOutSDKPDFButton.Text = "Download PDF";
                    ToolbarItems.Add(TransferOutSDKPDFButton);

                    var TransferOutSDKSendButton = new BindableToolbarItem();
                    TransferOutSDKSendButton.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
                    TransferOutSDKSendButton.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    TransferOutSDKSendButton.Order = ToolbarItemOrder.Secondary;
                    TransferOutSDKSendButton.Text = "Send";
                    ToolbarItems.Add(TransferOutSDKSendButton);

                    break;
            }
        }

        /// <summary>
        /// Builds the page in code and registers TransferOutForm, listView, RightSwipeTemplate and
        /// Confirmation in the name scope.
        /// </summary>
        private void InitializeComponent()
        {
            var pageLayout = new StackLayout();
            listView = new listview.SfListView();
            var headerTemplate = new DataTemplate();
            RightSwipeTemplate = new DataTemplate();
            var itemTemplate = new DataTemplate();
            Confirmation = new popuplayout.SfPopupLayout();
            var popupView = new popuplayout.PopupView();
            var popupHeaderTemplate = new DataTemplate();
            var popupContentTemplate = new DataTemplate();

            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("TransferOutForm", this);
            if (StyleId == null)
                StyleId = "TransferOutForm";
            nameScope.RegisterName("listView", listView);
            if (listView.StyleId == null)
                listView.StyleId = "listView";
            nameScope.RegisterName("RightSwipeTemplate", RightSwipeTemplate);
            nameScope.RegisterName("Confirmation", Confirmation);
            if (Confirmation.StyleId == null)
                Confirmation.StyleId = "Confirmation";
            TransferOutForm = this;

            this.SetBinding(TitleProperty, "PageTitle");
            NavigationPage.SetBackButtonTitle(this, "Back");

            listView.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(10, 10, 10, 10));
            listView.SetValue(listview.SfListView.AllowSwipingProperty, true);
            listView.SetValue(listview.SfListView.AutoFitModeProperty, listview.AutoFitMode.DynamicHeight);
            listView.SetValue(listview.SfListView.FocusBorderThicknessProperty, new Thickness(0));
            listView.SetValue(listview.SfListView.IsScrollBarVisibleProperty, false);
            listView.SetValue(listview.SfListView.IsStickyHeaderProperty, false);
            listView.ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110d : 100d;
            listView.SetValue(listview.SfListView.ItemSpacingProperty, new Thickness(0));
            listView.SetBinding(listview.SfListView.ItemsSourceProperty, "TransferOut.TransferOutDetails");
            listView.SetValue(listview.SfListView.SelectionModeProperty, listview.SelectionMode.Multiple);
            listView.SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100d : 200d;
            listView.SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50d : 100d;

            ((Xamarin.Forms.Internals.IDataTemplate)headerTemplate).LoadTemplate = new HeaderFormTemplate().LoadDataTemplate;
            listView.SetValue(listview.SfListView.HeaderTemplateProperty, headerTemplate);

            var swipeBehavior = new EventToCommandBehavior();
            swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwipeCommand");
            swipeBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
            swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
            listView.Behaviors.Add(swipeBehavior);

            var tapBehavior = new EventToCommandBehavior();
            tapBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "TransferOutDetailCommand");
            tapBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
            tapBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
            listView.Behaviors.Add(tapBehavior);

            RightSwipeTemplate = CreateDeleteSwipeTemplate();
            listView.SetValue(listview.SfListView.RightSwipeTemplateProperty, RightSwipeTemplate);

            ((Xamarin.Forms.Internals.IDataTemplate)itemTemplate).LoadTemplate = LoadItemTemplate;
            listView.SetValue(listview.SfListView.ItemTemplateProperty, itemTemplate);

            pageLayout.Children.Add(listView);

            popupView.SetValue(popuplayout.PopupView.AcceptButtonTextProperty, "Allow");
            popupView.SetValue(popuplayout.PopupView.AppearanceModeProperty, popuplayout.AppearanceMode.TwoButton);
            popupView.SetValue(popuplayout.PopupView.DeclineButtonTextProperty, "Deny");
            popupView.SetValue(popuplayout.PopupView.HeaderHeightProperty, 35);
            popupView.HeightRequest = 600;
            popupView.SetValue(popuplayout.PopupView.ShowCloseButtonProperty, false);
            popupView.WidthRequest = 500;

            popupHeaderTemplate = CreateConfirmationTitleTemplate();
            popupView.SetValue(popuplayout.PopupView.HeaderTemplateProperty, popupHeaderTemplate);

            popupContentTemplate = CreateConfirmationContentTemplate();
            popupView.SetValue(popuplayout.PopupView.ContentTemplateProperty, popupContentTemplate);

            Confirmation.SetValue(popuplayout.SfPopupLayout.PopupViewProperty, popupView);
            pageLayout.Children.Add(Confirmation);

            Content = pageLayout;
        }

        /// <summary>
        /// Returns a factory template: the list view invokes the lambda to build a fresh delete
        /// panel for each row that is swiped.
        /// </summary>
        private DataTemplate CreateDeleteSwipeTemplate()
        {
            return new DataTemplate(() =>
            {
                var outerGrid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2)
                };

                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White
                };
                // The template's binding context is the row item, so this two-way binding ties the
                // frame's enabled state to that item's IsEnabled; the delete grid below is bound
                // the same way.
                frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

                // This red panel fills the swipe area and acts as the tap target for deletion.
                var deleteGrid = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                deleteGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

                var tapGesture = new TapGestureRecognizer();
                // Using listView as the source makes the path go through the list view's
                // BindingContext, the page-level context, instead of resolving against the swiped
                // row item that the template is bound to.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                // Path "." with listView as the source makes the command parameter the SfListView
                // instance itself, not the row item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
                deleteGrid.GestureRecognizers.Add(tapGesture);

                var iconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28,
                    WidthRequest = 28,
                    Source = ImageSource.FromFile("Delete.png")
                };
                // Row 0 and column 0 place the 28-by-28 icon in the single cell of iconGrid, which
                // is centered inside the red panel.
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                iconGrid.Children.Add(deleteImage);
                deleteGrid.Children.Add(iconGrid);
                // Nesting from outermost to innermost is outerGrid, frame, deleteGrid, iconGrid,
                // image.
                frame.Content = deleteGrid;
                outerGrid.Children.Add(frame);
                return outerGrid;
            });
        }

        /// <summary>
        /// Builds the row of a transfer line: product and description on the left; quantity,
        /// price and net amount on the right, a validation flag and the serial number below.
        /// </summary>
        private object LoadItemTemplate()
        {
            // The left column shows the product name as a heading, then the description and serial
            // number; those two labels bind their visibility through the converter in
            // CreateItemLabel.
            var left = new StackLayout { Orientation = StackOrientation.Vertical };
            var product = new Label { Style = Application.Current.Resources["HeadingLableFont"] as Style };
            product.SetBinding(Label.TextProperty, new Binding("Product.Name"));
            left.Children.Add(product);
            left.Children.Add(CreateItemLabel("Description", "{0}", "Description"));
            left.Children.Add(CreateItemLabel("SerialNumber", "{0}", "SerialNumber"));

            var right = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.End };
            // The right-hand labels pass no visibility path, so they always show. The format
            // "#,0.00" groups thousands and keeps two decimals; for example, 1234.5 becomes "Qty:
            // 1,234.50" under an English culture.
            right.Children.Add(CreateItemLabel("MyQuantity", "Qty: {0:#,0.00}", null));
            right.Children.Add(CreateItemLabel("SalePrice", "Price: {0:#,0.00}", null));
            right.Children.Add(CreateItemLabel("NetAmount", "Net Amount: {0:#,0.00}", null));
            // The text never changes; only the label's visibility does, following the item's
            // DisplayError.
            var error = new Label { Text = "Validation Error", TextColor = Color.Red, Style = Application.Current.Resources["LableFont"] as Style };
            error.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError"));
            right.Children.Add(error);

            var grid = new Grid { Padding = new Thickness(10), RowSpacing = 0 };
            // Two equal star columns split the row width in half between the left and right
            // stacks.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(left, 0, 0);
            grid.Children.Add(right, 1, 0);

            var frame = new Frame
            {
                Margin = new Thickness(1, 10, 1, 1),
                Padding = new Thickness(1),
                CornerRadius = 2,
                HasShadow = Device.RuntimePlatform != Device.macOS,
                Content = grid
            };
            // The outline color comes from the item's BorderColor, so the row's border follows
            // that value.
            frame.SetBinding(Frame.BorderColorProperty, new Binding("BorderColor"));
            // The frame is wrapped in a ViewCell with 2 units of transparent padding; the method
            // returns object because it is assigned as a template's LoadTemplate delegate.
            return new ViewCell { View = new Grid { Padding = new Thickness(2), BackgroundColor = Color.Transparent, Children = { frame } } };
        }

        /// <summary>
        /// Binds the label text to path, formatted with format. When visiblePath is non-null, it
        /// also binds IsVisible through the StringNullOrEmptyBoolConverter resource; when it is
        /// null, the label keeps its default visibility.
        /// </summary>
        private static Label CreateItemLabel(string path, string format, string visiblePath)
        {
            var label = new Label { LineBreakMode = LineBreakMode.WordWrap, Style = Application.Current.Resources["LableFont"] as Style };
            // Callers that pass "{0}" get the bound value converted to a string with no other
            // change.
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
            if (visiblePath != null)
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath, converter: Application.Current.Resources["StringNullOrEmptyBoolConverter"] as IValueConverter));
            return label;
        }
    }
}
