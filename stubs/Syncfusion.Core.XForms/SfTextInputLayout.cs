// Stand-in for Syncfusion.Core.XForms, namespace Syncfusion.XForms.TextInputLayout: SfTextInputLayout,
// the labelled frame the form pages put around each Entry, Editor, DatePicker or combo box
// (InputView). It shows the Hint above the input view, the TrailingView beside it and, below it,
// the ErrorText in ErrorColor while HasError is set, else the HelperText when ShowHelperText is set.
// The colours, strokes and radii are kept for the styles and pages that set them; with no renderer
// here nothing draws the frame itself.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType
    {
        None,
        Filled,
        Outlined
    }

    public enum ViewPosition
    {
        Inside,
        Outside
    }

    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        private static BindableProperty Create<T>(string name, T defaultValue = default(T), bool update = false)
        {
            return BindableProperty.Create(name, typeof(T), typeof(SfTextInputLayout), defaultValue,
                propertyChanged: update ? (b, o, n) => ((SfTextInputLayout)b).Update() : null);
        }

        public static readonly BindableProperty InputViewProperty = Create<View>(nameof(InputView), update: true);
        public static readonly BindableProperty TrailingViewProperty = Create<View>(nameof(TrailingView), update: true);
        public static readonly BindableProperty HintProperty = Create<string>(nameof(Hint), update: true);
        public static readonly BindableProperty ErrorTextProperty = Create<string>(nameof(ErrorText), update: true);
        public static readonly BindableProperty HasErrorProperty = Create<bool>(nameof(HasError), update: true);
        public static readonly BindableProperty ErrorColorProperty = Create(nameof(ErrorColor), Color.Red, true);
        public static readonly BindableProperty HelperTextProperty = Create<string>(nameof(HelperText), update: true);
        public static readonly BindableProperty ShowHelperTextProperty = Create(nameof(ShowHelperText), true, true);
        public static readonly BindableProperty FocusedColorProperty = Create(nameof(FocusedColor), Color.Default);
        public static readonly BindableProperty ContainerBackgroundColorProperty = Create(nameof(ContainerBackgroundColor), Color.Default);
        public static readonly BindableProperty ContainerTypeProperty = Create(nameof(ContainerType), ContainerType.Filled);
        public static readonly BindableProperty ColorProperty = Create(nameof(Color), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = Create<double>(nameof(CornerRadius));
        public static readonly BindableProperty OutlineCornerRadiusProperty = Create<double>(nameof(OutlineCornerRadius));
        public static readonly BindableProperty FocusedStrokeThicknessProperty = Create(nameof(FocusedStrokeThickness), 2d);
        public static readonly BindableProperty UnfocusedStrokeThicknessProperty = Create(nameof(UnfocusedStrokeThickness), 1d);
        /// <summary>
        /// ReserveSpaceForAssistiveLabels is never read. Update hides the assistive label whenever
        /// its text is empty, so no space is kept below the input even when this is true, whereas
        /// Syncfusion reserves that space.
        /// </summary>
        public static readonly BindableProperty ReserveSpaceForAssistiveLabelsProperty = Create(nameof(ReserveSpaceForAssistiveLabels), true);
        /// <summary>
        /// EnablePasswordVisibilityToggle is only stored. No button to show or hide a password is
        /// added here, as Syncfusion's layout adds for a password Entry.
        /// </summary>
        public static readonly BindableProperty EnablePasswordVisibilityToggleProperty = Create<bool>(nameof(EnablePasswordVisibilityToggle));
        public static readonly BindableProperty HintLabelStyleProperty = Create<Style>(nameof(HintLabelStyle));
        public static readonly BindableProperty LabelScaleProperty = Create(nameof(LabelScale), 1d);
        public static readonly BindableProperty LeadingViewPositionProperty = Create(nameof(LeadingViewPosition), ViewPosition.Inside);
        public static readonly BindableProperty TrailingViewPositionProperty = Create(nameof(TrailingViewPosition), ViewPosition.Inside);

        private readonly Label hintLabel = new Label();
        private readonly ContentView inputHost = new ContentView { HorizontalOptions = LayoutOptions.FillAndExpand };
        private readonly ContentView trailingHost = new ContentView();
        private readonly Label assistiveLabel = new Label();

        public SfTextInputLayout()
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, Children = { inputHost, trailingHost } };
            Content = new StackLayout { Spacing = 0, Children = { hintLabel, row, assistiveLabel } };
            Update();
        }

        public View InputView { get => (View)GetValue(InputViewProperty); set => SetValue(InputViewProperty, value); }
        public View TrailingView { get => (View)GetValue(TrailingViewProperty); set => SetValue(TrailingViewProperty, value); }
        public string Hint { get => (string)GetValue(HintProperty); set => SetValue(HintProperty, value); }
        public string ErrorText { get => (string)GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }
        public bool HasError { get => (bool)GetValue(HasErrorProperty); set => SetValue(HasErrorProperty, value); }
        public Color ErrorColor { get => (Color)GetValue(ErrorColorProperty); set => SetValue(ErrorColorProperty, value); }
        public string HelperText { get => (string)GetValue(HelperTextProperty); set => SetValue(HelperTextProperty, value); }
        public bool ShowHelperText { get => (bool)GetValue(ShowHelperTextProperty); set => SetValue(ShowHelperTextProperty, value); }
        public Color FocusedColor { get => (Color)GetValue(FocusedColorProperty); set => SetValue(FocusedColorProperty, value); }
        public Color ContainerBackgroundColor { get => (Color)GetValue(ContainerBackgroundColorProperty); set => SetValue(ContainerBackgroundColorProperty, value); }
        public ContainerType ContainerType { get => (ContainerType)GetValue(ContainerTypeProperty); set => SetValue(ContainerTypeProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public double OutlineCornerRadius { get => (double)GetValue(OutlineCornerRadiusProperty); set => SetValue(OutlineCornerRadiusProperty, value); }
        public double FocusedStrokeThickness { get => (double)GetValue(FocusedStrokeThicknessProperty); set => SetValue(FocusedStrokeThicknessProperty, value); }
        public double UnfocusedStrokeThickness { get => (double)GetValue(UnfocusedStrokeThicknessProperty); set => SetValue(UnfocusedStrokeThicknessProperty, value); }
        public bool ReserveSpaceForAssistiveLabels { get => (bool)GetValue(ReserveSpaceForAssistiveLabelsProperty); set => SetValue(ReserveSpaceForAssistiveLabelsProperty, value); }
        public bool EnablePasswordVisibilityToggle { get => (bool)GetValue(EnablePasswordVisibilityToggleProperty); set => SetValue(EnablePasswordVisibilityToggleProperty, value); }
        public Style HintLabelStyle { get => (Style)GetValue(HintLabelStyleProperty); set => SetValue(HintLabelStyleProperty, value); }
        public double LabelScale { get => (double)GetValue(LabelScaleProperty); set => SetValue(LabelScaleProperty, value); }
        public ViewPosition LeadingViewPosition { get => (ViewPosition)GetValue(LeadingViewPositionProperty); set => SetValue(LeadingViewPositionProperty, value); }
        public ViewPosition TrailingViewPosition { get => (ViewPosition)GetValue(TrailingViewPositionProperty); set => SetValue(TrailingViewPositionProperty, value); }

        private void Update()
        {
            // The hint stays a fixed label above the input, whereas Syncfusion's layout draws it
            // inside the frame and floats it up on focus or text. LabelScale and HintLabelStyle
            // are not applied to it.
            hintLabel.Text = Hint;
            inputHost.Content = InputView;
            trailingHost.Content = TrailingView;
            string text = HasError ? ErrorText : ShowHelperText ? HelperText : null;
            assistiveLabel.Text = text;
            assistiveLabel.TextColor = HasError ? ErrorColor : Color.Default;
            assistiveLabel.IsVisible = !string.IsNullOrEmpty(text);
        }
    }
}
