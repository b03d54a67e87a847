using Xamarin.Forms;

namespace LorroTix.Controls
{
    /// <summary>
    /// A label that shows one glyph of an icon font, with a glyph for each size of device.
    /// </summary>
    public class FontIcon : Label
    {
        /// <summary>
        /// The family name of the regular Font Awesome icon font.
        /// </summary>
        public static readonly string FontAwesomeRegular = "FontAwesomeRegular";

        public static readonly BindableProperty GlyphLargeProperty =
            BindableProperty.Create(nameof(GlyphLarge), typeof(string), typeof(FontIcon), null, propertyChanged: OnGlyphChanged);

        public static readonly BindableProperty GlyphMediumProperty =
            BindableProperty.Create(nameof(GlyphMedium), typeof(string), typeof(FontIcon), null, propertyChanged: OnGlyphChanged);

        public static readonly BindableProperty GlyphSmallProperty =
            BindableProperty.Create(nameof(GlyphSmall), typeof(string), typeof(FontIcon), null, propertyChanged: OnGlyphChanged);

        /// <summary>
        /// The glyph on a desktop.
        /// </summary>
        public string GlyphLarge
        {
            get { return (string)GetValue(GlyphLargeProperty); }
            set { SetValue(GlyphLargeProperty, value); }
        }

        /// <summary>
        /// The glyph on a tablet.
        /// </summary>
        public string GlyphMedium
        {
            get { return (string)GetValue(GlyphMediumProperty); }
            set { SetValue(GlyphMediumProperty, value); }
        }

        /// <summary>
        /// The glyph on a phone and any other device.
        /// </summary>
        public string GlyphSmall
        {
            get { return (string)GetValue(GlyphSmallProperty); }
            set { SetValue(GlyphSmallProperty, value); }
        }

        private static void OnGlyphChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var icon = (FontIcon)bindable;
            switch (Device.Idiom)
            {
                case TargetIdiom.Desktop:
                    icon.Text = icon.GlyphLarge;
                    break;
                case TargetIdiom.Tablet:
                    icon.Text = icon.GlyphMedium;
                    break;
                default:
                    icon.Text = icon.GlyphSmall;
                    break;
            }
        }
    }
}
