using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PrinoTra.Models;
using PrinoTra.ViewModels.Search;

using Syncfusion.ListView.XForms;


namespace PrinoTra.Views.Search
{	
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [@Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class SearchOptionsPage : ContentPage
    {
        SfListView durations;
        SfListView dateUntilOptions;

        /// <summary>
        /// Loads the page's XAML at run time and then binds the named list views; the lookups must
        /// follow the load, since the named elements exist only after the XAML has been parsed.
        /// </summary>
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof (SearchOptionsPage));
            // The string must match the x:Name in the XAML, or the field stays null.
            durations = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.ListView.XForms.SfListView>((global::Xamarin.Forms.Element)this, "durations");
            dateUntilOptions = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.ListView.XForms.SfListView>((global::Xamarin.Forms.Element)this, "dateUntilOptions");
        }
    }
}
