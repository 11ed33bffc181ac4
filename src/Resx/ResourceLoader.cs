/*
 * Looks up localized strings in a ResourceManager and caches each one as a StringResource object,
 * so a later culture change can rewrite every cached value in place. The most recently constructed
 * loader becomes the static Instance that the rest of the code calls. GetStringResource creates
 * and caches an entry on first request, using the culture current at that moment. SetCultureInfo
 * switches both thread cultures and then reloads every cached entry.
 */
using System.Globalization;
using System.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PrinoTra.Resx
{
    public class ResourceLoader
    {
        readonly ResourceManager manager;
        readonly List<StringResource> resources = new List<StringResource>();
        CultureInfo cultureInfo;

        public ResourceLoader(ResourceManager resourceManager)
        {
            manager = resourceManager;
            // Instance stays null until a loader is constructed, so any use of Instance before
            // that throws a NullReferenceException.
            Instance = this;
            cultureInfo = CultureInfo.CurrentUICulture;
        }

        public static ResourceLoader Instance { get; private set; }

        public StringResource this[string key]
        {
            get
            {
                return GetStringResource(key);
            }
        }

        public StringResource GetStringResource(string resourceName)
        {
            // The object handed out first for a key is returned again, so every caller holds one
            // that culture updates reach.
            var sr = resources.FirstOrDefault(r => r.Key == resourceName);

            if (sr == null)
            {
                sr = new StringResource(resourceName, manager.GetString(resourceName, cultureInfo));
                resources.Add(sr);
            }

            return sr;
        }

        public string GetString(string resourceName)
        {
            return GetStringResource(resourceName).Value;
        }

        public void SetCultureInfo(CultureInfo cultureInfo)
        {
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;

            this.cultureInfo = cultureInfo;
            foreach(StringResource resource in resources)
            {
                resource.Value = manager.GetString(resource.Key, cultureInfo);
            }
        }
    }
}
