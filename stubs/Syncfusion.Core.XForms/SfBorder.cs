// Stand-in for Syncfusion.Core.XForms, namespaces Syncfusion.XForms.Border and
// Syncfusion.XForms.EffectsView: SfBorder, a content view with a border colour, width and corner
// radius (the base of SfButton, whose pages set SfBorder.CornerRadiusProperty on it), and
// SfEffectsView, a content view with the touch effect that Views/SaleQuotationListView.xaml names.
// With no renderer here neither draws anything of its own.
using Xamarin.Forms;

namespace Syncfusion.XForms.Border
{
    public class SfBorder : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfBorder), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(SfBorder), 1d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfBorder), default(Thickness));

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Thickness CornerRadius { get => (Thickness)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }
}

namespace Syncfusion.XForms.EffectsView
{
    public enum SfEffects
    {
        None,
        Highlight
    }

    public class SfEffectsView : ContentView
    {
        public static readonly BindableProperty TouchDownEffectsProperty = BindableProperty.Create(nameof(TouchDownEffects), typeof(SfEffects), typeof(SfEffectsView), SfEffects.None);

        public SfEffects TouchDownEffects { get => (SfEffects)GetValue(TouchDownEffectsProperty); set => SetValue(TouchDownEffectsProperty, value); }
    }
}
