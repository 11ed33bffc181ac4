using PrinoTra.Features.Configuration.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrinoTra.Views.Configuration
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DaysOffPage : ContentPage
	{
		/// <summary>
		/// Opens directly in edit mode; the XAML must bind a DaysOffViewModel or the cast throws.
		/// </summary>
		public DaysOffPage()
		{
			// Must run before the cast: BindingContext is only set when the XAML loads, otherwise
			// null.
			InitializeComponent();
            ((DaysOffViewModel)BindingContext).EditCommand.Execute(null);
        }
	}
}
