using Xamarin.Forms;

namespace LorroTix.Behaviors
{
    /// <summary>
    /// The touch feedback a view shows when pressed: its colour and opacity. A platform effect must
    /// be exported under this same group-and-name string, or the effect has nothing to resolve to.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        public TouchEffect() : base("Xamarin.TouchEffect")
        {
        }

        public Color Color { get; set; }

        public double Opacity { get; set; }
    }
}
