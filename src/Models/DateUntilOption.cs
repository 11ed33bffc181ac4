using System;
using Prism.Mvvm;

namespace PrinoTra.Models
{
    /// <summary>
    /// A search horizon; Value doubles as the resource key of its Label.
    /// </summary>
    public class DateUntilOption : BindableBase
    {
        private bool isSelectedInList;

        public string Value { get; set; }
        public string NumericValue { get; set; }
        public DateTime DateUntil { get; set; }
        public string Label { get; set; }

        public bool IsSelectedInList
        {
            get { return isSelectedInList; }
            set { SetProperty(ref isSelectedInList, value); }
        }
    }
}
