/*
 * Code-behind for a XAML resource dictionary, compiled at build time, whose members the linker
 * keeps.
 */
using Xamarin.Forms;

namespace PrinoTra
{
    [Xamarin.Forms.Internals.PreserveAttribute(AllMembers = true)]
    	[Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            // Fills this dictionary with the entries declared in the paired XAML; without this
            // call it stays empty.
            InitializeComponent();
        }
    }
}
