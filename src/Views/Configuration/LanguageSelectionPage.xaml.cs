/*
 * Code-behind for a page with no logic of its own: the constructor only builds the layout defined
 * in its compiled XAML.
 */
using Syncfusion.ListView.XForms;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using PrinoTra.Models;
using PrinoTra.ViewModels.Configuration;

namespace PrinoTra.Views.Configuration
{
	[Preserve(AllMembers = true)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LanguageSelectionPage : ContentPage
	{
		public LanguageSelectionPage()
		{
			// Loads the XAML and sets named elements, so any code added here that uses them must
			// come after this call.
			InitializeComponent();
		}
	}
}
