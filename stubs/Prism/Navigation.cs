// Stand-in for Prism (Prism.Forms/DryIoc): page navigation by registered name, with the view-model hooks.
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        int Count { get; }
        /// <summary>The value stored under the key, or null.</summary>
        object this[string key] { get; }
        void Add(string key, object value);
        bool ContainsKey(string key);
    }

    public class NavigationParameters : INavigationParameters
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public int Count => values.Count;
        public object this[string key] => values.TryGetValue(key, out var value) ? value : null;
        /// <summary>
        /// Throws on a key that is already present, because the values sit in a Dictionary. Prism's
        /// parameters keep a list and accept repeated keys.
        /// </summary>
        public void Add(string key, object value) => values.Add(key, value);
        public bool ContainsKey(string key) => values.ContainsKey(key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public NavigationResult(bool success, Exception exception = null) => (Success, Exception) = (success, exception);

        public bool Success { get; }
        public Exception Exception { get; }
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackToRootAsync();
    }

    /// <summary>
    /// One navigation stack for the whole app: the first navigation makes a NavigationPage the
    /// main page, later ones push onto it. Every pop (also those NavigationPage does by itself on
    /// the back button) runs the hooks through its Popped and PoppedToRoot events.
    /// </summary>
    internal sealed class NavigationService : INavigationService
    {
        private readonly Application application;
        private readonly Container container;
        /// <summary>
        /// One NavigationPage serves every caller, so navigation always starts from the current top
        /// of the stack. Prism gives each page its own navigation service, which navigates relative
        /// to that page.
        /// </summary>
        private NavigationPage navigation;
        private List<Page> known = new List<Page>();

        public NavigationService(Application application, Container container)
        {
            this.application = application;
            this.container = container;
        }

        public Page CurrentPage => application.MainPage is NavigationPage stack ? stack.CurrentPage : application.MainPage;

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        /// <summary>
        /// The name is looked up whole, so a slash-separated or absolute Prism-style path finds no
        /// registration and yields a failed result. Prism would parse such a path into segments.
        /// </summary>
        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) =>
            OnMainThread(() => Navigate(name, parameters ?? new NavigationParameters()));

        public Task<INavigationResult> GoBackAsync() => OnMainThread<INavigationResult>(async () =>
        {
            if (navigation == null || navigation.StackDepth < 2)
                return new NavigationResult(false);
            // Pops without animation, whereas Prism animates by default.
            await navigation.PopAsync(false);
            return new NavigationResult(true);
        });

        public Task<INavigationResult> GoBackToRootAsync() => OnMainThread<INavigationResult>(async () =>
        {
            if (navigation == null)
                return new NavigationResult(false);
            await navigation.PopToRootAsync(false);
            return new NavigationResult(true);
        });

        internal static Task<T> OnMainThread<T>(Func<Task<T>> work)
        {
            if (!Device.IsInvokeRequired)
            {
                try { return work(); }
                catch (Exception e) { return Task.FromException<T>(e); }
            }
            var done = new TaskCompletionSource<T>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try { done.SetResult(await work()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        private async Task<INavigationResult> Navigate(string name, INavigationParameters parameters)
        {
            try
            {
                var page = CreatePage(name);
                Each<IInitialize>(page, true, vm => vm.Initialize(parameters));
                if (navigation == null || application.MainPage != navigation)
                {
                    if (navigation != null)
                    {
                        navigation.Popped -= OnPopped;
                        navigation.PoppedToRoot -= OnPopped;
                    }
                    navigation = new NavigationPage(page);
                    navigation.Popped += OnPopped;
                    navigation.PoppedToRoot += OnPopped;
                    known = new List<Page> { page };
                    application.MainPage = navigation;
                }
                else
                {
                    Each<INavigationAware>(navigation.CurrentPage, false, vm => vm.OnNavigatedFrom(parameters));
                    await navigation.PushAsync(page, false);
                    known = navigation.Navigation.NavigationStack.ToList();
                }
                Each<INavigationAware>(page, false, vm => vm.OnNavigatedTo(parameters));
                if (page is TabbedPage tabs && tabs.CurrentPage?.BindingContext is IActiveAware active)
                    active.IsActive = true;
                return new NavigationResult(true);
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Navigation to {name} failed: {e}");
                return new NavigationResult(false, e);
            }
        }

        private Page CreatePage(string name)
        {
            if (!container.Pages.TryGetValue(name, out var registration))
                throw new KeyNotFoundException($"No page is registered for navigation as '{name}'.");
            var page = (Page)Attach(registration.Key, registration.Value);
            if (page is TabbedPage tabs)
            {
                foreach (var child in tabs.Children)
                {
                    var viewModelType = container.ViewModelFor(child.GetType());
                    if (viewModelType != null && !viewModelType.IsInstanceOfType(child.BindingContext))
                        child.BindingContext = container.Resolve(viewModelType);
                }
                var selected = tabs.CurrentPage;
                tabs.CurrentPageChanged += (s, e) =>
                {
                    if (selected?.BindingContext is IActiveAware left) left.IsActive = false;
                    selected = tabs.CurrentPage;
                    if (selected?.BindingContext is IActiveAware shown) shown.IsActive = true;
                };
            }
            return page;
        }

        // Resolves the view model first so a page constructor asking for it gets the same instance.
        private object Attach(Type pageType, Type viewModelType)
        {
            if (viewModelType == null)
                return container.Resolve(pageType);
            var viewModel = container.Resolve(viewModelType);
            var page = (Page)container.Resolve(pageType, viewModel);
            if (!viewModelType.IsInstanceOfType(page.BindingContext))
                page.BindingContext = viewModel;
            return page;
        }

        // Compares the stack with the last one seen, so each pop runs its hooks exactly once.
        private void OnPopped(object sender, EventArgs e)
        {
            var now = navigation.Navigation.NavigationStack.ToList();
            var removed = known.Where(p => !now.Contains(p)).Reverse().ToList();
            var left = known.LastOrDefault();
            var shown = now.LastOrDefault();
            known = now;
            if (removed.Count == 0 || left == shown)
                return;
            // Hooks after a pop always get a new, empty parameter set, since GoBackAsync takes
            // none here. Prism's GoBackAsync accepts parameters and passes them to these hooks.
            var parameters = new NavigationParameters();
            Each<INavigationAware>(left, false, vm => vm.OnNavigatedFrom(parameters));
            foreach (var page in removed)
                Each<IDestructible>(page, true, vm => vm.Destroy());
            if (shown != null)
                Each<INavigationAware>(shown, false, vm => vm.OnNavigatedTo(parameters));
        }

        // Calls the page's view model and, on a tabbed page, the selected (or every) tab's own one.
        private static void Each<T>(Page page, bool allTabs, Action<T> action)
        {
            // Only BindingContext objects receive the hook. Prism also invokes it on the page
            // itself when the page implements the interface.
            var viewModels = new List<object> { page.BindingContext };
            if (page is TabbedPage tabs)
                viewModels.AddRange((allTabs ? tabs.Children.ToList() : new List<Page> { tabs.CurrentPage })
                    .Where(child => child != null).Select(child => child.BindingContext));
            foreach (var viewModel in viewModels.Where(vm => vm != null).Distinct().OfType<T>().ToList())
                action(viewModel);
        }
    }
}
