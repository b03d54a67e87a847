// Stand-in for the Syncfusion.SfComboBox.XForms assembly: replaces SfComboBox, Syncfusion's combo box,
// with its event arguments and enums. This one is a ContentView holding an Entry for Text (editable
// with IsEditableMode), a button that opens the drop-down and the drop-down itself: the items of the
// source (DataSource, ItemsSource or ComboBoxSource) shown by DisplayMemberPath, filtered by the typed
// text. A tap on an item selects it (SelectedItem, SelectedIndex, Text) and raises SelectionChanged
// (with "" when the selection is cleared, which clears Text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public enum ComboBoxMode { Suggest, SuggestAppend }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object value) => Value = value;
        /// <summary>The selected item, or "" when the selection is cleared.</summary>
        public object Value { get; }
    }

    public class SfComboBox : ContentView
    {
        public static readonly BindableProperty DataSourceProperty = Create(nameof(DataSource), typeof(object), null, OnSourceChanged);
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(object), null, OnSourceChanged);
        public static readonly BindableProperty ComboBoxSourceProperty = Create(nameof(ComboBoxSource), typeof(object), null, OnSourceChanged);
        public static readonly BindableProperty DisplayMemberPathProperty = Create(nameof(DisplayMemberPath), typeof(string), null, OnLookChanged);
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfComboBox), null, BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfComboBox), -1, BindingMode.TwoWay, propertyChanged: OnSelectedIndexChanged);
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfComboBox), string.Empty, BindingMode.TwoWay, propertyChanged: OnTextChanged);
        public static readonly BindableProperty MaximumDropDownHeightProperty = Create(nameof(MaximumDropDownHeight), typeof(double), 400d, OnLookChanged);
        public static readonly BindableProperty IsEditableModeProperty = Create(nameof(IsEditableMode), typeof(bool), false, OnLookChanged);
        public static readonly BindableProperty TextSizeProperty = Create(nameof(TextSize), typeof(double), 14d, OnLookChanged);
        /// <summary>
        /// BorderColor and ShowBorder are stored but never read, so this stub draws no border;
        /// Syncfusion's SfComboBox draws its border by them.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = Create(nameof(BorderColor), typeof(Color), Color.Default, null);
        public static readonly BindableProperty ShowBorderProperty = Create(nameof(ShowBorder), typeof(bool), true, null);
        public static readonly BindableProperty NoResultsFoundTextProperty = Create(nameof(NoResultsFoundText), typeof(string), "No Results Found", OnLookChanged);
        public static readonly BindableProperty ShowSuggestionsOnFocusProperty = Create(nameof(ShowSuggestionsOnFocus), typeof(bool), false, null);
        /// <summary>
        /// ComboBoxMode is stored but never read, so SuggestAppend acts as Suggest here;
        /// Syncfusion's SfComboBox completes the typed text in the box with the first match in
        /// SuggestAppend mode.
        /// </summary>
        public static readonly BindableProperty ComboBoxModeProperty = Create(nameof(ComboBoxMode), typeof(ComboBoxMode), ComboBoxMode.Suggest, null);
        /// <summary>
        /// MultiSelectMode is stored but never read, so this combo box always selects a single
        /// item; Syncfusion's SfComboBox keeps several items selected in its multi-select modes.
        /// </summary>
        public static readonly BindableProperty MultiSelectModeProperty =
            Create(nameof(MultiSelectMode), typeof(Syncfusion.SfComboBox.XForms.MultiSelectMode), Syncfusion.SfComboBox.XForms.MultiSelectMode.None, null);

        static BindableProperty Create(string name, Type type, object defaultValue, BindableProperty.BindingPropertyChangedDelegate changed) =>
            BindableProperty.Create(name, type, typeof(SfComboBox), defaultValue, propertyChanged: changed);

        public object DataSource { get => GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object ComboBoxSource { get => GetValue(ComboBoxSourceProperty); set => SetValue(ComboBoxSourceProperty, value); }
        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public double MaximumDropDownHeight { get => (double)GetValue(MaximumDropDownHeightProperty); set => SetValue(MaximumDropDownHeightProperty, value); }
        /// <summary>Whether Text can be typed (and filters the drop-down) or only picked.</summary>
        public bool IsEditableMode { get => (bool)GetValue(IsEditableModeProperty); set => SetValue(IsEditableModeProperty, value); }
        public double TextSize { get => (double)GetValue(TextSizeProperty); set => SetValue(TextSizeProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public bool ShowBorder { get => (bool)GetValue(ShowBorderProperty); set => SetValue(ShowBorderProperty, value); }
        /// <summary>Shown in the drop-down when no item matches the text.</summary>
        public string NoResultsFoundText { get => (string)GetValue(NoResultsFoundTextProperty); set => SetValue(NoResultsFoundTextProperty, value); }
        public bool ShowSuggestionsOnFocus { get => (bool)GetValue(ShowSuggestionsOnFocusProperty); set => SetValue(ShowSuggestionsOnFocusProperty, value); }
        public ComboBoxMode ComboBoxMode { get => (ComboBoxMode)GetValue(ComboBoxModeProperty); set => SetValue(ComboBoxModeProperty, value); }
        public Syncfusion.SfComboBox.XForms.MultiSelectMode MultiSelectMode
        {
            get => (Syncfusion.SfComboBox.XForms.MultiSelectMode)GetValue(MultiSelectModeProperty);
            set => SetValue(MultiSelectModeProperty, value);
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        readonly Entry entry = new Entry();
        /// <summary>
        /// The drop-down sits in the layout right under the entry row, so opening it pushes the
        /// views below it down; Syncfusion's SfComboBox opens its drop-down as a popup over the
        /// page.
        /// </summary>
        readonly StackLayout dropDown = new StackLayout { Spacing = 0, IsVisible = false };
        bool selecting;

        public SfComboBox()
        {
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.FontSizeProperty, new Binding(nameof(TextSize), source: this));
            entry.Focused += (s, e) => { if (ShowSuggestionsOnFocus) Open(true); };
            var arrow = new Button { Text = "▾" };
            arrow.Clicked += (s, e) => Open(!dropDown.IsVisible);
            var box = new Grid { ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition { Width = GridLength.Auto } } };
            box.Children.Add(entry, 0, 0);
            box.Children.Add(arrow, 1, 0);
            Content = new StackLayout { Spacing = 0, Children = { box, new ScrollView { Content = dropDown } } };
            Update();
        }

        IList<object> Items => ((DataSource ?? ItemsSource ?? ComboBoxSource) as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();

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
            var combo = (SfComboBox)bindable;
            // A new source keeps the selection when it holds the item, else takes the selected position.
            var items = combo.Items;
            if (combo.SelectedItem != null && items.Contains(combo.SelectedItem))
                combo.SelectedIndex = items.IndexOf(combo.SelectedItem);
            else if (combo.SelectedIndex >= 0 && combo.SelectedIndex < items.Count)
                combo.SelectedItem = items[combo.SelectedIndex];
            combo.Update();
        }

        static void OnLookChanged(BindableObject bindable, object oldValue, object newValue) => ((SfComboBox)bindable).Update();

        static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var combo = (SfComboBox)bindable;
            // Typing opens the drop-down on the items that match.
            if (!combo.selecting && combo.IsEditableMode)
                combo.dropDown.IsVisible = true;
            combo.Update();
        }

        void Open(bool open)
        {
            dropDown.IsVisible = open;
            Update();
        }

        /// <summary>Fills the drop-down with the items whose display text contains the typed text.</summary>
        void Update()
        {
            entry.IsReadOnly = !IsEditableMode;
            string text = IsEditableMode && !selecting ? Text ?? string.Empty : string.Empty;
            // A text that is the selection's own shows every item, as before typing.
            if (SelectedItem != null && text == DisplayText(SelectedItem))
                text = string.Empty;
            var matches = Items.Where(item => DisplayText(item).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();
            dropDown.Children.Clear();
            foreach (var item in matches)
            {
                var view = new Label { Text = DisplayText(item), BindingContext = item, VerticalTextAlignment = TextAlignment.Center };
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => { dropDown.IsVisible = false; SelectedItem = item; };
                view.GestureRecognizers.Add(tap);
                dropDown.Children.Add(view);
            }
            if (matches.Count == 0)
                dropDown.Children.Add(new Label { Text = NoResultsFoundText });
            dropDown.HeightRequest = Math.Min(dropDown.Children.Count * 40, MaximumDropDownHeight);
        }

        static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var combo = (SfComboBox)bindable;
            combo.selecting = true;
            combo.SelectedIndex = newValue == null ? -1 : combo.Items.IndexOf(newValue);
            combo.Text = newValue == null ? null : combo.DisplayText(newValue);
            combo.selecting = false;
            combo.Update();
            combo.SelectionChanged?.Invoke(combo, new SelectionChangedEventArgs(newValue ?? ""));
        }

        static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var combo = (SfComboBox)bindable;
            var items = combo.Items;
            int index = (int)newValue;
            if (!combo.selecting && index >= 0 && index < items.Count)
                combo.SelectedItem = items[index];
        }
    }
}

namespace Syncfusion.SfComboBox.XForms
{
    // Kept out of Syncfusion.XForms.ComboBox: the app's files that import it together with
    // Syncfusion.SfAutoComplete.XForms name the auto-complete's MultiSelectMode without qualifying it.
    public enum MultiSelectMode { None, Token, Delimiter }

    public class ComboBoxDoubleTappedEventArgs : EventArgs { }
}
