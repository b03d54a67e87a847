// Stand-in for Syncfusion.Cards.XForms, namespace Syncfusion.XForms.Cards: SfCardView, the card
// around each dashboard figure (Views/DashboardView.Layout.xaml.cs, DashboardView.KpiCard.xaml.cs): a content
// view with the shadow settings those pages give it. With no renderer here nothing draws the shadow.
using Xamarin.Forms;

namespace Syncfusion.XForms.Cards
{
    public class SfCardView : ContentView
    {
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(SfCardView), false);
        public static readonly BindableProperty ShadowColorProperty = BindableProperty.Create(nameof(ShadowColor), typeof(Color), typeof(SfCardView), Color.Default);

        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public Color ShadowColor { get => (Color)GetValue(ShadowColorProperty); set => SetValue(ShadowColorProperty, value); }
    }
}
