/*
 * Holds one calendar's identity, display text, color and flags; only IsSelectedInList raises
 * change notifications through Prism's BindableBase, so list selection is the one change bound
 * views see.
 */
using Prism.Mvvm;

namespace PrinoTra.Models
{
    public class Calendar : BindableBase
    {
        private bool isSelectedInList;

        public bool IsStale { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Id { get; set; }

        public bool IsSelectedInList
        {
            get { return isSelectedInList; }
            set { SetProperty(ref isSelectedInList, value); }
        }

        public string Color { get; set; }
        public bool IsReadOnly { get; set; }
    }
}
