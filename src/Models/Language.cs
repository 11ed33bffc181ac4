/*
 * Pairs a language Value, which is matched against the stored locale, with a display Label;
 * IsSelectedInList notifies bound views.
 */
using Prism.Mvvm;

namespace PrinoTra.Models
{
    public class Language : BindableBase
    {
        private bool isSelectedInList;

        public string Value { get; set; }
        public string Label { get; set; }

        public bool IsSelectedInList
        {
            get { return isSelectedInList; }
            set { SetProperty(ref isSelectedInList, value); }
        }
    }
}
