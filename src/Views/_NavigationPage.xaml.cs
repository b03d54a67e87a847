/*
 * A NavigationPage built from compiled XAML, optionally starting from a given root page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class _NavigationPage : NavigationPage
	{
		public _NavigationPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The base constructor pushes root as the first page on the navigation stack.
		/// </summary>
		public _NavigationPage(Page root) : base(root)
		{
			InitializeComponent();
		}
	}
}
