// Stand-in for the Syncfusion.SfMaskedEdit.XForms assembly: replaces SfMaskedEdit, Syncfusion's masked
// entry. This one is an Entry whose typed text is fitted to Mask: each mask character 0 or 9 takes a
// digit, L or ? a letter, A or a a letter or digit, & or C any character, and every other mask character
// is a literal that the box inserts itself. Value holds the characters entered, without the literals;
// setting Value shows it through the mask.
using System;
using System.Text;
using Xamarin.Forms;

namespace Syncfusion.XForms.MaskedEdit
{
    public class SfMaskedEdit : Entry
    {
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create(nameof(Mask), typeof(string), typeof(SfMaskedEdit), null, propertyChanged: (b, o, n) => ((SfMaskedEdit)b).Apply(((SfMaskedEdit)b).Text));
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(SfMaskedEdit), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfMaskedEdit)b).Apply(n?.ToString()));

        public string Mask { get => (string)GetValue(MaskProperty); set => SetValue(MaskProperty, value); }
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        bool applying;

        public SfMaskedEdit() => TextChanged += (s, e) => Apply(e.NewTextValue);

        static bool Fits(char slot, char c)
        {
            switch (slot)
            {
                case '0': case '9': return char.IsDigit(c);
                case 'L': case '?': return char.IsLetter(c);
                case 'A': case 'a': return char.IsLetterOrDigit(c);
                case '&': case 'C': return true;
                default: return false;
            }
        }

        static bool IsSlot(char m) => "09L?Aa&C".IndexOf(m) >= 0;

        /// <summary>Fills the mask's slots in order with the characters of text that fit them; the rest are dropped.</summary>
        void Apply(string text)
        {
            if (applying)
                return;
            applying = true;
            string mask = Mask;
            if (string.IsNullOrEmpty(mask))
            {
                Text = text;
                Value = text;
            }
            else
            {
                var shown = new StringBuilder();
                var value = new StringBuilder();
                int next = 0;
                text = text ?? string.Empty;
                foreach (char m in mask)
                {
                    if (!IsSlot(m))
                    {
                        if (next < text.Length)
                            shown.Append(m);
                        continue;
                    }
                    while (next < text.Length && !Fits(m, text[next]))
                        next++;
                    if (next == text.Length)
                        break;
                    shown.Append(text[next]);
                    value.Append(text[next]);
                    next++;
                }
                Text = shown.ToString();
                Value = value.Length == 0 && Value == null ? null : value.ToString();
            }
            applying = false;
        }
    }
}

namespace Syncfusion.SfMaskedEdit.XForms
{
    // Imported by the app's code, which uses no type from it; the namespace only has to exist.
    internal static class NamespaceMarker { }
}
