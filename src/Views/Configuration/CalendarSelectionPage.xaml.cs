/*
 * Code-behind for a Xamarin.Forms page built from XAML compiled at build time; it adds no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Configuration
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalendarSelectionPage :ContentPage
	{
		public CalendarSelectionPage()
		{
			// Creates the page's elements from its XAML, so this must run before any of them are
			// used.
			InitializeComponent();
		}
	}
}
