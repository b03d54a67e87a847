// Stand-in for Syncfusion.SfPopupLayout.XForms, namespace Syncfusion.XForms.PopupLayout: SfPopupLayout
// and its PopupView, the dialogs and filter sheets of the form and report pages. Show opens the
// popup: the PopupView is built from its header, content and footer templates, once for each set of
// them (the footer by default an accept button, and a decline button in TwoButton mode) under the
// popup's BindingContext. Accept runs AcceptCommand and closes the popup unless the command refuses; Decline
// and the close button close it; closing raises Closed. Size, animation and style settings are kept
// for the pages that set them; with no renderer here nothing draws the popup over the page.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public enum AppearanceMode
    {
        OneButton,
        TwoButton
    }

    public enum AutoSizeMode
    {
        None,
        Height,
        Width,
        Both
    }

    public enum AnimationMode
    {
        None,
        SlideOnTop
    }

    public class SfPopupLayout : ContentView
    {
        public static readonly BindableProperty PopupViewProperty = BindableProperty.Create(nameof(PopupView), typeof(PopupView), typeof(SfPopupLayout), null,
            propertyChanged: (b, o, n) => ((SfPopupLayout)b).OnPopupViewChanged((PopupView)o, (PopupView)n));
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfPopupLayout)b).OnIsOpenChanged((bool)n));
        /// <summary>
        /// This stub never reads this value, so a back press never closes the popup here, unlike
        /// Syncfusion, where a true value lets the device back button close an open popup.
        /// </summary>
        public static readonly BindableProperty ClosePopupOnBackButtonPressedProperty = BindableProperty.Create(nameof(ClosePopupOnBackButtonPressed), typeof(bool), typeof(SfPopupLayout), true);

        public SfPopupLayout()
        {
            PopupView = new PopupView();
        }

        /// <summary>
        /// Only Closed is raised here, when IsOpen turns false. Syncfusion also raises Opening,
        /// Opened and Closing, and a Closing handler there can cancel the close, which nothing in
        /// this stub allows.
        /// </summary>
        public event EventHandler Closed;

        public PopupView PopupView { get => (PopupView)GetValue(PopupViewProperty); set => SetValue(PopupViewProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public bool ClosePopupOnBackButtonPressed { get => (bool)GetValue(ClosePopupOnBackButtonPressedProperty); set => SetValue(ClosePopupOnBackButtonPressedProperty, value); }

        public void Show()
        {
            IsOpen = true;
        }

        /// <summary>Opens the popup; where it stands (over the page or by its content) matters only
        /// to a renderer.</summary>
        public void Show(bool relative)
        {
            Show();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (PopupView != null)
                SetInheritedBindingContext(PopupView, BindingContext);
        }

        private void OnPopupViewChanged(PopupView oldView, PopupView newView)
        {
            if (oldView != null)
                oldView.Parent = null;
            if (newView != null)
                newView.Parent = this;
        }

        private void OnIsOpenChanged(bool isOpen)
        {
            if (isOpen)
                PopupView?.Build();
            else
                Closed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class PopupView : ContentView
    {
        private static BindableProperty Create<T>(string name, T defaultValue = default(T))
        {
            return BindableProperty.Create(name, typeof(T), typeof(PopupView), defaultValue);
        }

        public static readonly BindableProperty HeaderTemplateProperty = Create<DataTemplate>(nameof(HeaderTemplate));
        public static readonly BindableProperty ContentTemplateProperty = Create<DataTemplate>(nameof(ContentTemplate));
        public static readonly BindableProperty FooterTemplateProperty = Create<DataTemplate>(nameof(FooterTemplate));
        public static readonly BindableProperty AcceptButtonTextProperty = Create(nameof(AcceptButtonText), "Accept");
        public static readonly BindableProperty DeclineButtonTextProperty = Create(nameof(DeclineButtonText), "Decline");
        public static readonly BindableProperty AcceptCommandProperty = Create<ICommand>(nameof(AcceptCommand));
        public static readonly BindableProperty AppearanceModeProperty = Create(nameof(AppearanceMode), AppearanceMode.OneButton);
        public static readonly BindableProperty ShowHeaderProperty = Create(nameof(ShowHeader), true);
        public static readonly BindableProperty ShowFooterProperty = Create(nameof(ShowFooter), true);
        public static readonly BindableProperty ShowCloseButtonProperty = Create<bool>(nameof(ShowCloseButton));
        public static readonly BindableProperty HeaderHeightProperty = Create(nameof(HeaderHeight), 50d);
        public static readonly BindableProperty IsFullScreenProperty = Create<bool>(nameof(IsFullScreen));
        public static readonly BindableProperty AutoSizeModeProperty = Create(nameof(AutoSizeMode), AutoSizeMode.None);
        public static readonly BindableProperty AnimationModeProperty = Create(nameof(AnimationMode), AnimationMode.None);
        public static readonly BindableProperty AnimationDurationProperty = Create(nameof(AnimationDuration), 300d);
        public static readonly BindableProperty PopupStyleProperty = Create<Style>(nameof(PopupStyle));

        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
        public string AcceptButtonText { get => (string)GetValue(AcceptButtonTextProperty); set => SetValue(AcceptButtonTextProperty, value); }
        public string DeclineButtonText { get => (string)GetValue(DeclineButtonTextProperty); set => SetValue(DeclineButtonTextProperty, value); }
        public ICommand AcceptCommand { get => (ICommand)GetValue(AcceptCommandProperty); set => SetValue(AcceptCommandProperty, value); }
        public AppearanceMode AppearanceMode { get => (AppearanceMode)GetValue(AppearanceModeProperty); set => SetValue(AppearanceModeProperty, value); }
        public bool ShowHeader { get => (bool)GetValue(ShowHeaderProperty); set => SetValue(ShowHeaderProperty, value); }
        public bool ShowFooter { get => (bool)GetValue(ShowFooterProperty); set => SetValue(ShowFooterProperty, value); }
        public bool ShowCloseButton { get => (bool)GetValue(ShowCloseButtonProperty); set => SetValue(ShowCloseButtonProperty, value); }
        public double HeaderHeight { get => (double)GetValue(HeaderHeightProperty); set => SetValue(HeaderHeightProperty, value); }
        public bool IsFullScreen { get => (bool)GetValue(IsFullScreenProperty); set => SetValue(IsFullScreenProperty, value); }
        public AutoSizeMode AutoSizeMode { get => (AutoSizeMode)GetValue(AutoSizeModeProperty); set => SetValue(AutoSizeModeProperty, value); }
        public AnimationMode AnimationMode { get => (AnimationMode)GetValue(AnimationModeProperty); set => SetValue(AnimationModeProperty, value); }
        public double AnimationDuration { get => (double)GetValue(AnimationDurationProperty); set => SetValue(AnimationDurationProperty, value); }
        public Style PopupStyle { get => (Style)GetValue(PopupStyleProperty); set => SetValue(PopupStyleProperty, value); }

        /// <summary>The accept button: runs AcceptCommand, then closes the popup unless the command
        /// refuses (CanExecute false), which keeps it open.</summary>
        public void Accept()
        {
            var command = AcceptCommand;
            if (command != null)
            {
                if (!command.CanExecute(null))
                    return;
                command.Execute(null);
            }
            Close();
        }

        /// <summary>The decline or close button: closes the popup.</summary>
        public void Decline()
        {
            Close();
        }

        private (DataTemplate, DataTemplate, DataTemplate) built;

        internal void Build()
        {
            // Made once per set of templates and kept, as the control keeps its views: a view made anew
            // would part the old one from the page, and its boxes would clear the selections they are bound to.
            if (Content != null && built == (HeaderTemplate, ContentTemplate, FooterTemplate))
                return;
            built = (HeaderTemplate, ContentTemplate, FooterTemplate);
            var layout = new StackLayout { Spacing = 0 };
            if (ShowHeader)
            {
                var header = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = HeaderHeight };
                if (HeaderTemplate != null)
                    header.Children.Add(Create(HeaderTemplate));
                if (ShowCloseButton)
                    header.Children.Add(new Button { Text = "X", HorizontalOptions = LayoutOptions.EndAndExpand, Command = new Command(Decline) });
                layout.Children.Add(header);
            }
            if (ContentTemplate != null)
                layout.Children.Add(Create(ContentTemplate));
            if (ShowFooter)
            {
                if (FooterTemplate != null)
                {
                    layout.Children.Add(Create(FooterTemplate));
                }
                else
                {
                    var footer = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };
                    if (AppearanceMode == AppearanceMode.TwoButton)
                        footer.Children.Add(new Button { Text = DeclineButtonText, Command = new Command(Decline) });
                    footer.Children.Add(new Button { Text = AcceptButtonText, Command = new Command(Accept) });
                    layout.Children.Add(footer);
                }
            }
            Content = layout;
        }

        private static View Create(DataTemplate template)
        {
            var content = template.CreateContent();
            return content as View ?? (content as ViewCell)?.View ?? new ContentView();
        }

        private void Close()
        {
            if (Parent is SfPopupLayout popup)
                popup.IsOpen = false;
        }
    }
}
