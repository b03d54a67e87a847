// Stand-in for Syncfusion.Expander.XForms, namespace Syncfusion.XForms.Expander: SfExpander, the
// collapsible sections of Views/EmployeeFormView.xaml.cs. It stacks its Header over its Content
// and shows the Content only while IsExpanded; a tap on the header toggles IsExpanded.
using Xamarin.Forms;

namespace Syncfusion.XForms.Expander
{
    public enum IconPosition
    {
        Start,
        End
    }

    public class SfExpander : StackLayout
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(SfExpander), null,
            propertyChanged: (b, o, n) => ((SfExpander)b).Arrange());
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(SfExpander), null,
            propertyChanged: (b, o, n) => ((SfExpander)b).Arrange());
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(SfExpander), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfExpander)b).Arrange());
        /// <summary>
        /// Nothing in this stub reads AnimationDuration, so the content appears and disappears at
        /// once; Syncfusion's SfExpander animates the expand and collapse over this duration.
        /// </summary>
        public static readonly BindableProperty AnimationDurationProperty = BindableProperty.Create(nameof(AnimationDuration), typeof(double), typeof(SfExpander), 200d);
        public static readonly BindableProperty HeaderBackgroundColorProperty = BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(SfExpander), Color.Default,
            propertyChanged: (b, o, n) => ((SfExpander)b).Arrange());
        /// <summary>
        /// This stub draws no expand icon, so HeaderIconPosition has no effect here; Syncfusion's
        /// SfExpander places its icon at the start or the end of the header by this value.
        /// </summary>
        public static readonly BindableProperty HeaderIconPositionProperty = BindableProperty.Create(nameof(HeaderIconPosition), typeof(IconPosition), typeof(SfExpander), IconPosition.End);

        private readonly TapGestureRecognizer headerTap = new TapGestureRecognizer();

        public SfExpander()
        {
            Spacing = 0;
            headerTap.Tapped += (s, e) => IsExpanded = !IsExpanded;
        }

        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public double AnimationDuration { get => (double)GetValue(AnimationDurationProperty); set => SetValue(AnimationDurationProperty, value); }
        public Color HeaderBackgroundColor { get => (Color)GetValue(HeaderBackgroundColorProperty); set => SetValue(HeaderBackgroundColorProperty, value); }
        public IconPosition HeaderIconPosition { get => (IconPosition)GetValue(HeaderIconPositionProperty); set => SetValue(HeaderIconPositionProperty, value); }

        private void Arrange()
        {
            foreach (var child in Children)
                child.GestureRecognizers.Remove(headerTap);
            Children.Clear();
            if (Header != null)
            {
                if (HeaderBackgroundColor != Color.Default)
                    Header.BackgroundColor = HeaderBackgroundColor;
                Header.GestureRecognizers.Add(headerTap);
                Children.Add(Header);
            }
            if (Content != null)
            {
                Content.IsVisible = IsExpanded;
                Children.Add(Content);
            }
        }
    }
}
