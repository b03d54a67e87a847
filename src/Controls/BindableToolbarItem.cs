using Xamarin.Forms;

namespace LorroTix.Controls
{
    /// <summary>
    /// A toolbar item whose visibility can be bound: hiding it takes it off its page's toolbar and
    /// showing it puts it back.
    /// </summary>
    public class BindableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(BindableToolbarItem), true,
                propertyChanged: (bindable, oldValue, newValue) => ((BindableToolbarItem)bindable).UpdateToolbar());

        private Page _page;

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // The page is kept, because a hidden item is off the toolbar and has no parent.
            if (Parent is Page page)
            {
                _page = page;
                UpdateToolbar();
            }
        }

        private void UpdateToolbar()
        {
            if (_page == null)
            {
                return;
            }
            // The change waits for the main thread, so it never runs inside the toolbar's own
            // collection change that set the parent.
            Device.BeginInvokeOnMainThread(() =>
            {
                var shown = _page.ToolbarItems.Contains(this);
                if (IsVisible && !shown)
                {
                    _page.ToolbarItems.Add(this);
                }
                else if (!IsVisible && shown)
                {
                    _page.ToolbarItems.Remove(this);
                }
            });
        }
    }
}
