/*
 * Binds to the platform effect registered under the Xamarin.BorderEffect id.
 */
using Xamarin.Forms;

namespace LorroTix.Effects
{
    class BorderEffect : RoutingEffect
    {
        public BorderEffect() : base("Xamarin.BorderEffect")
        {
        }
    }
}
