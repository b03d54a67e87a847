// Stand-in for Syncfusion.Buttons.XForms, namespace Syncfusion.XForms.Buttons: SfButton (a bordered
// button showing its Text, on SfBorder as the pages expect), ToggleButton with SfCheckBox and
// SfRadioButton, and SfRadioGroup, which keeps one of its radio buttons checked. With no touch screen
// here, SendClicked does what a tap does: a button raises Clicked and runs its Command; a check box
// steps to its next state; a radio button becomes checked. Changes of IsChecked raise StateChanged.
using System;
using System.Windows.Input;
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : SfBorder
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfButton), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfButton), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfButton), 14d);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(SfButton), FontAttributes.None);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SfButton), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SfButton), null);
        /// <summary>
        /// BackgroundImage, Shadow, StrokeColor and StrokeThickness are only stored here. The label
        /// built in the constructor ignores them and nothing draws them, whereas Syncfusion's
        /// button draws its image, shadow and stroke.
        /// </summary>
        public static readonly BindableProperty BackgroundImageProperty = BindableProperty.Create(nameof(BackgroundImage), typeof(ImageSource), typeof(SfButton), null);
        public static readonly BindableProperty ShadowProperty = BindableProperty.Create(nameof(Shadow), typeof(bool), typeof(SfButton), false);
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SfButton), Color.Default);
        public static readonly BindableProperty StrokeThicknessProperty = BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(SfButton), 0d);

        public SfButton()
        {
            var label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            label.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            label.SetBinding(Label.FontAttributesProperty, new Binding(nameof(FontAttributes), source: this));
            Content = label;
        }

        public event EventHandler Clicked;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource BackgroundImage { get => (ImageSource)GetValue(BackgroundImageProperty); set => SetValue(BackgroundImageProperty, value); }
        public bool Shadow { get => (bool)GetValue(ShadowProperty); set => SetValue(ShadowProperty, value); }
        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }

        /// <summary>A tap on the button: nothing while disabled; else OnClicked, Clicked, then Command
        /// if it can run with CommandParameter.</summary>
        public void SendClicked()
        {
            if (!IsEnabled)
                return;
            OnClicked();
            Clicked?.Invoke(this, EventArgs.Empty);
            var command = Command;
            if (command != null && command.CanExecute(CommandParameter))
                command.Execute(CommandParameter);
        }

        protected virtual void OnClicked()
        {
        }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(bool? isChecked)
        {
            IsChecked = isChecked;
        }

        public bool? IsChecked { get; }
    }

    public class ToggleButton : SfButton
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(ToggleButton), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ToggleButton)b).StateChanged?.Invoke(b, new StateChangedEventArgs((bool?)n)));
        public static readonly BindableProperty IsThreeStateProperty = BindableProperty.Create(nameof(IsThreeState), typeof(bool), typeof(ToggleButton), false);
        /// <summary>
        /// CheckedColor is only stored. Syncfusion's controls paint the checked mark in it, but
        /// nothing here draws a mark at all.
        /// </summary>
        public static readonly BindableProperty CheckedColorProperty = BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(ToggleButton), Color.Default);

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public bool IsThreeState { get => (bool)GetValue(IsThreeStateProperty); set => SetValue(IsThreeStateProperty, value); }
        public Color CheckedColor { get => (Color)GetValue(CheckedColorProperty); set => SetValue(CheckedColorProperty, value); }

        // Unchecked, checked, then (three-state only) indeterminate, and round again.
        protected override void OnClicked()
        {
            IsChecked = IsChecked == false ? true : IsChecked == true && IsThreeState ? null : false;
        }
    }

    /// <summary>
    /// The body is empty, so this check box is just the bordered text button of its base, with no
    /// box or tick drawn. Syncfusion's check box draws a box beside its text. A tap still steps
    /// IsChecked through ToggleButton.OnClicked.
    /// </summary>
    public class SfCheckBox : ToggleButton
    {
    }

    public class SfRadioButton : ToggleButton
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(SfRadioButton), null);
        public static readonly BindableProperty RadioButtonAlignmentProperty = BindableProperty.Create(nameof(RadioButtonAlignment), typeof(TextAlignment), typeof(SfRadioButton), TextAlignment.Start);

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public TextAlignment RadioButtonAlignment { get => (TextAlignment)GetValue(RadioButtonAlignmentProperty); set => SetValue(RadioButtonAlignmentProperty, value); }

        // A tap checks a radio button; only another one of its group unchecks it.
        protected override void OnClicked()
        {
            IsChecked = true;
        }
    }

    /// <summary>Radio buttons of which at most one is checked; SelectedItem is the checked one.</summary>
    public class SfRadioGroup : StackLayout
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfRadioGroup), null, BindingMode.TwoWay);
        public static readonly BindableProperty DisplayOptionsProperty = BindableProperty.Create(nameof(DisplayOptions), typeof(StackOrientation), typeof(SfRadioGroup), StackOrientation.Vertical,
            propertyChanged: (b, o, n) => ((SfRadioGroup)b).Orientation = (StackOrientation)n);

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public StackOrientation DisplayOptions { get => (StackOrientation)GetValue(DisplayOptionsProperty); set => SetValue(DisplayOptionsProperty, value); }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is SfRadioButton radioButton)
                radioButton.StateChanged += OnStateChanged;
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
            if (child is SfRadioButton radioButton)
                radioButton.StateChanged -= OnStateChanged;
        }

        private void OnStateChanged(object sender, StateChangedEventArgs e)
        {
            if (e.IsChecked != true)
                return;
            foreach (var child in Children)
            {
                if (child != sender && child is SfRadioButton other)
                    other.IsChecked = false;
            }
            SelectedItem = sender;
        }
    }
}
