// Stand-in for the Syncfusion.SfAutoComplete.XForms assembly: replaces SfAutoComplete, Syncfusion's
// auto-complete box, with its event arguments and enums. This one is a ContentView holding an Entry for
// the typed Text and, under it, the suggestions: the DataSource items whose display text
// (DisplayMemberPath) starts with, or with DisplayMode Contains contains, the text. A change of Text
// raises ValueChanged; a tap on a suggestion selects it (SelectedItem, SelectedIndex, SelectedIndices;
// in a MultiSelectMode it joins the items picked before) and raises SelectionChanged ("" when cleared).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    public enum MultiSelectMode { None, Token, Delimiter }
    public enum TokensWrapMode { None, Wrap }
    public enum SuggestionMode { StartsWith, Contains }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object value) => Value = value;
        /// <summary>The selected item ("" when cleared); in a MultiSelectMode, the list of the selected items.</summary>
        public object Value { get; }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(string value) => Value = value;
        /// <summary>The text now in the box.</summary>
        public string Value { get; }
    }

    public class SelectionChangingEventArgs : EventArgs { }

    public class SfAutoComplete : ContentView
    {
        public static readonly BindableProperty DataSourceProperty = Create(nameof(DataSource), typeof(object), null, OnSourceChanged);
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(object), null, OnSourceChanged);
        public static readonly BindableProperty DisplayMemberPathProperty = Create(nameof(DisplayMemberPath), typeof(string), null, OnLookChanged);
        public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null, OnLookChanged);
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfAutoComplete), null, BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfAutoComplete), -1, BindingMode.TwoWay, propertyChanged: OnSelectedIndexChanged);
        public static readonly BindableProperty SelectedIndicesProperty =
            BindableProperty.Create(nameof(SelectedIndices), typeof(object), typeof(SfAutoComplete), null, BindingMode.TwoWay, propertyChanged: OnSelectedIndicesChanged);
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfAutoComplete), string.Empty, BindingMode.TwoWay, propertyChanged: OnTextChanged);
        public static readonly BindableProperty WatermarkProperty = Create(nameof(Watermark), typeof(string), null, null);
        public static readonly BindableProperty DropDownItemHeightProperty = Create(nameof(DropDownItemHeight), typeof(double), 40d, OnLookChanged);
        public static readonly BindableProperty MaximumDropDownHeightProperty = Create(nameof(MaximumDropDownHeight), typeof(double), 400d, OnLookChanged);
        public static readonly BindableProperty IsSelectedItemsVisibleInDropDownProperty = Create(nameof(IsSelectedItemsVisibleInDropDown), typeof(bool), true, OnLookChanged);
        public static readonly BindableProperty MultiSelectModeProperty = Create(nameof(MultiSelectMode), typeof(MultiSelectMode), MultiSelectMode.None, null);
        /// <summary>
        /// TokensWrapMode is stored but never read, and this stub draws no tokens at all;
        /// Syncfusion's SfAutoComplete shows Token-mode selections as tokens, wrapped onto new
        /// lines or kept on one line by this mode.
        /// </summary>
        public static readonly BindableProperty TokensWrapModeProperty = Create(nameof(TokensWrapMode), typeof(TokensWrapMode), TokensWrapMode.None, null);
        public static readonly BindableProperty DisplayModeProperty = Create(nameof(DisplayMode), typeof(SuggestionMode), SuggestionMode.StartsWith, OnLookChanged);

        static BindableProperty Create(string name, Type type, object defaultValue, BindableProperty.BindingPropertyChangedDelegate changed) =>
            BindableProperty.Create(name, type, typeof(SfAutoComplete), defaultValue, propertyChanged: changed);

        public object DataSource { get => GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        /// <summary>Positions in the source of the selected items (a List&lt;int&gt;).</summary>
        public object SelectedIndices { get => GetValue(SelectedIndicesProperty); set => SetValue(SelectedIndicesProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Watermark { get => (string)GetValue(WatermarkProperty); set => SetValue(WatermarkProperty, value); }
        public double DropDownItemHeight { get => (double)GetValue(DropDownItemHeightProperty); set => SetValue(DropDownItemHeightProperty, value); }
        public double MaximumDropDownHeight { get => (double)GetValue(MaximumDropDownHeightProperty); set => SetValue(MaximumDropDownHeightProperty, value); }
        public bool IsSelectedItemsVisibleInDropDown { get => (bool)GetValue(IsSelectedItemsVisibleInDropDownProperty); set => SetValue(IsSelectedItemsVisibleInDropDownProperty, value); }
        public MultiSelectMode MultiSelectMode { get => (MultiSelectMode)GetValue(MultiSelectModeProperty); set => SetValue(MultiSelectModeProperty, value); }
        public TokensWrapMode TokensWrapMode { get => (TokensWrapMode)GetValue(TokensWrapModeProperty); set => SetValue(TokensWrapModeProperty, value); }
        /// <summary>How the typed text matches an item: at its start or anywhere in it.</summary>
        public SuggestionMode DisplayMode { get => (SuggestionMode)GetValue(DisplayModeProperty); set => SetValue(DisplayModeProperty, value); }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        readonly Entry entry = new Entry();
        /// <summary>
        /// The suggestions sit in the layout right under the Entry, so showing them pushes the
        /// views below it down; Syncfusion's SfAutoComplete shows its suggestions in a drop-down
        /// popup over the page.
        /// </summary>
        readonly StackLayout suggestions = new StackLayout { Spacing = 0, IsVisible = false };
        readonly List<object> selected = new List<object>();
        bool selecting;

        public SfAutoComplete()
        {
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Watermark), source: this));
            Content = new StackLayout { Spacing = 0, Children = { entry, new ScrollView { Content = suggestions } } };
        }

        IList<object> Items => ((DataSource ?? ItemsSource) as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();

        string DisplayText(object item)
        {
            object value = item;
            if (!string.IsNullOrEmpty(DisplayMemberPath))
                foreach (var part in DisplayMemberPath.Split('.'))
                    value = value?.GetType().GetProperty(part)?.GetValue(value);
            return value?.ToString() ?? string.Empty;
        }

        static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = (SfAutoComplete)bindable;
            // A new source keeps the selection, at its place when it holds the item; with none selected, it takes the selected position.
            var items = box.Items;
            if (box.SelectedItem != null && items.Contains(box.SelectedItem))
                box.SelectedIndex = items.IndexOf(box.SelectedItem);
            else if (box.SelectedItem == null && box.SelectedIndex >= 0 && box.SelectedIndex < items.Count)
                box.SelectedItem = items[box.SelectedIndex];
            box.ShowSuggestions();
        }

        static void OnLookChanged(BindableObject bindable, object oldValue, object newValue) => ((SfAutoComplete)bindable).ShowSuggestions();

        static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = (SfAutoComplete)bindable;
            box.ShowSuggestions();
            box.ValueChanged?.Invoke(box, new ValueChangedEventArgs((string)newValue));
        }

        /// <summary>Lists the items that match the typed text; none while the text is a selection's.</summary>
        void ShowSuggestions()
        {
            string text = Text ?? string.Empty;
            var matches = selecting || text.Length == 0 ? new List<object>() : Items.Where(item =>
            {
                string shown = DisplayText(item);
                bool match = DisplayMode == SuggestionMode.Contains
                    ? shown.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0
                    : shown.StartsWith(text, StringComparison.CurrentCultureIgnoreCase);
                return match && (IsSelectedItemsVisibleInDropDown || !selected.Contains(item));
            }).ToList();
            suggestions.Children.Clear();
            foreach (var item in matches)
            {
                var view = ItemTemplate?.CreateContent() as View ?? new Label { Text = DisplayText(item), VerticalTextAlignment = TextAlignment.Center };
                view.BindingContext = item;
                view.HeightRequest = DropDownItemHeight;
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => Select(item);
                view.GestureRecognizers.Add(tap);
                suggestions.Children.Add(view);
            }
            suggestions.HeightRequest = Math.Min(matches.Count * DropDownItemHeight, MaximumDropDownHeight);
            suggestions.IsVisible = matches.Count > 0;
        }

        void Select(object item)
        {
            if (MultiSelectMode != MultiSelectMode.None && selected.Contains(item))
                return;
            SelectedItem = item;
        }

        static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = (SfAutoComplete)bindable;
            var items = box.Items;
            bool multi = box.MultiSelectMode != MultiSelectMode.None;
            if (!multi)
                box.selected.Clear();
            if (newValue != null && !box.selected.Contains(newValue))
                box.selected.Add(newValue);
            box.selecting = true;
            box.SelectedIndex = newValue == null ? -1 : items.IndexOf(newValue);
            box.SelectedIndices = box.selected.Select(items.IndexOf).Where(i => i >= 0).ToList();
            // In a MultiSelectMode this stub empties the typed text, and the selected items appear
            // nowhere in the box: only selected, SelectedIndices and SelectionChanged carry them.
            // Syncfusion's SfAutoComplete shows them as tokens in Token mode and as
            // delimiter-joined text in Delimiter mode.
            box.Text = multi ? string.Empty : newValue == null ? box.Text : box.DisplayText(newValue);
            box.selecting = false;
            box.ShowSuggestions();
            box.SelectionChanged?.Invoke(box, new SelectionChangedEventArgs(multi ? new List<object>(box.selected) : newValue ?? ""));
        }

        static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = (SfAutoComplete)bindable;
            var items = box.Items;
            int index = (int)newValue;
            if (!box.selecting && index >= 0 && index < items.Count)
                box.SelectedItem = items[index];
        }

        static void OnSelectedIndicesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = (SfAutoComplete)bindable;
            if (box.selecting || !(newValue is IEnumerable<int> indices))
                return;
            var items = box.Items;
            box.selected.Clear();
            box.selected.AddRange(indices.Where(i => i >= 0 && i < items.Count).Select(i => items[i]));
            box.ShowSuggestions();
        }
    }
}

namespace Syncfusion.XForms.AutoComplete
{
    // Imported by the app's code, which uses no type from it; the namespace only has to exist.
    internal static class NamespaceMarker { }
}
