using Prism.Mvvm;

namespace PrinoTra.Resx
{
    /// <summary>
    /// One looked-up string; ResourceLoader updates Value when the culture changes, so bindings to
    /// it follow the language.
    /// </summary>
    public class StringResource : BindableBase
    {
        private string value;

        public StringResource(string key, string value)
        {
            Key = key;
            this.value = value;
        }

        public string Key { get; }

        public string Value
        {
            get { return value; }
            set { SetProperty(ref this.value, value); }
        }
    }
}
