// Stand-in for Prism.Forms' page navigation: the INavigationService each page's view model gets,
// and the engine behind it (paths, pages from the container, modal and pushed moves, back, the
// view-model callbacks). The package is not served here.
#pragma warning disable CS0618 // MasterDetailPage is what the app uses
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>A navigation service bound to one page (null: the app's own, bound to the page on top).</summary>
    internal sealed class PageNavigationService : INavigationService
    {
        private readonly Navigator _navigator;
        private readonly Page _page;

        internal PageNavigationService(Navigator navigator, Page page)
        {
            _navigator = navigator;
            _page = page;
        }

        public Task NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
            => _navigator.NavigateAsync(_page, name, parameters ?? new NavigationParameters(), useModalNavigation, animated);

        public Task GoBackAsync(INavigationParameters parameters = null)
            => _navigator.GoBackAsync(_page, parameters ?? new NavigationParameters());
    }

    /// <summary>
    /// One per app. Around each move: OnNavigatedFrom(parameters) on the page that leaves the top,
    /// Destroy on every page that leaves for good, then OnNavigatedTo(parameters) on each page the
    /// move created or revealed, with the same parameters object. Pops it did not start itself (the
    /// phone's back, Navigation.PopModalAsync in a page) get the same lifecycle.
    /// </summary>
    internal sealed class Navigator
    {
        private readonly SimpleContainer _container;
        private readonly HashSet<Page> _ownPops = new HashSet<Page>();

        internal Navigator(SimpleContainer container, Application app)
        {
            _container = container;
            app.ModalPopped += (sender, e) => OnPoppedElsewhere(e.Modal);
        }

        internal INavigationService For(Page page) => new PageNavigationService(this, page);

        internal async Task NavigateAsync(Page from, string uri, INavigationParameters parameters, bool? modal, bool animated)
        {
            var question = uri.IndexOf('?');
            var path = question < 0 ? uri : uri.Substring(0, question);
            if (question >= 0) NavigationParameters.AddQuery(parameters, uri.Substring(question + 1));
            var names = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (names.Length == 0) throw new ArgumentException($"No page named in '{uri}'.", nameof(uri));

            var main = Application.Current.MainPage;
            if (path.StartsWith("/") || main == null)
            {
                await ResetAsync(names, parameters);
                return;
            }

            var leaving = PageUtilities.GetCurrentPage(main);
            from = from ?? leaving;
            if (!IsShown(from)) return; // a page already taken off the app navigates nowhere
            var created = new List<Page>();
            var host = Host(from);

            if (modal != true && host is NavigationPage navigation && !IsContainer(names[0]))
            {
                var pages = names.Select(name => Create(name, created)).ToList();
                NavigatedFrom(leaving, parameters);
                foreach (var page in pages) await navigation.PushAsync(page, animated);
            }
            else if (modal != true && host is MasterDetailPage master)
            {
                var detail = await BuildAsync(names, 0, created);
                NavigatedFrom(leaving, parameters);
                var old = master.Detail;
                master.Detail = detail;
                Destroy(old);
            }
            else
            {
                var root = await BuildAsync(names, 0, created);
                NavigatedFrom(leaving, parameters);
                await main.Navigation.PushModalAsync(root, animated);
            }

            await ShownAsync();
            foreach (var page in created) NavigatedTo(page, parameters);
        }

        internal async Task GoBackAsync(Page from, INavigationParameters parameters)
        {
            var main = Application.Current.MainPage;
            if (main == null) return;
            from = from ?? PageUtilities.GetCurrentPage(main);

            var child = from;
            for (var parent = from.Parent as Page; parent != null; child = parent, parent = parent.Parent as Page)
            {
                if (parent is NavigationPage navigation && navigation.CurrentPage == child && navigation.Navigation.NavigationStack.Count > 1)
                {
                    await PopAsync(child, parameters, () => navigation.PopAsync());
                    return;
                }
            }

            // child is the calling page's outermost page: pop it if it is the modal on top.
            var modals = main.Navigation.ModalStack;
            if (modals.Count > 0 && modals[modals.Count - 1] == child)
            {
                await PopAsync(child, parameters, () => main.Navigation.PopModalAsync());
            }
        }

        /// <summary>"/A/B/C", or any path while there is no MainPage: A with the rest nested becomes MainPage.</summary>
        private async Task ResetAsync(string[] names, INavigationParameters parameters)
        {
            var created = new List<Page>();
            var root = await BuildAsync(names, 0, created);
            var app = Application.Current;
            var old = app.MainPage;
            var gone = new List<Page>();

            if (old != null)
            {
                NavigatedFrom(PageUtilities.GetCurrentPage(old), parameters);
                var modals = old.Navigation.ModalStack;
                while (modals.Count > 0)
                {
                    var modal = modals[modals.Count - 1];
                    gone.Add(modal);
                    await PopOwnAsync(modal, () => old.Navigation.PopModalAsync(false));
                    modals = old.Navigation.ModalStack;
                }
                gone.Add(old);
            }

            // A new MainPage is drawn on the platform's next turn, after its view models heard
            // OnNavigatedTo; a pushed or modal page has appeared before (see ShownAsync).
            app.MainPage = root;
            foreach (var page in gone) Destroy(page);
            foreach (var page in created) NavigatedTo(page, parameters);
        }

        /// <summary>
        /// As on a phone, a push or modal ends once the platform has shown the page (its Appearing
        /// ran), and only then do the view models hear OnNavigatedTo: the rest of the move waits for
        /// the main thread's next turn.
        /// </summary>
        private static async Task ShownAsync() => await Task.Yield();

        private async Task PopAsync(Page gone, INavigationParameters parameters, Func<Task> pop)
        {
            NavigatedFrom(PageUtilities.Innermost(gone), parameters);
            await PopOwnAsync(gone, pop);
            AfterPop(gone, parameters);
        }

        /// <summary>A pop this navigator makes itself, which OnPoppedElsewhere leaves alone.</summary>
        private async Task PopOwnAsync(Page gone, Func<Task> pop)
        {
            _ownPops.Add(gone);
            try { await pop(); }
            finally { _ownPops.Remove(gone); }
        }

        private void OnPoppedElsewhere(Page gone)
        {
            if (_ownPops.Contains(gone)) return;
            var parameters = new NavigationParameters();
            NavigatedFrom(PageUtilities.Innermost(gone), parameters);
            AfterPop(gone, parameters);
        }

        private void AfterPop(Page gone, INavigationParameters parameters)
        {
            Destroy(gone);
            NavigatedTo(PageUtilities.GetCurrentPage(Application.Current.MainPage), parameters);
        }

        private static bool IsShown(Element element)
        {
            while (element != null && !(element is Application)) element = element.Parent;
            return element != null && element == Application.Current;
        }

        /// <summary>Where a relative, not modal move goes: the nearest NavigationPage or MasterDetailPage around the page.</summary>
        private static Page Host(Page page)
        {
            for (; page != null; page = page.Parent as Page)
            {
                if (page is NavigationPage || page is MasterDetailPage) return page;
            }
            return null;
        }

        private bool IsContainer(string name)
        {
            var view = _container.PageFor(name).View.GetTypeInfo();
            return typeof(NavigationPage).GetTypeInfo().IsAssignableFrom(view) || typeof(MasterDetailPage).GetTypeInfo().IsAssignableFrom(view);
        }

        /// <summary>names[index] with the rest nested: a MasterDetailPage's Detail, a NavigationPage's stack.</summary>
        private async Task<Page> BuildAsync(string[] names, int index, List<Page> created)
        {
            var page = Create(names[index], created);
            var next = index + 1;
            if (next == names.Length) return page;

            if (page is MasterDetailPage master)
            {
                master.Detail = await BuildAsync(names, next, created);
            }
            else if (page is NavigationPage navigation)
            {
                for (; next < names.Length; next++) await navigation.PushAsync(Create(names[next], created), false);
            }
            else
            {
                throw new NotSupportedException($"'{names[index]}' is neither a NavigationPage nor a MasterDetailPage: '{names[next]}' cannot go inside it.");
            }
            return page;
        }

        /// <summary>The page registered under the name, with its view model unless the page set its own BindingContext.</summary>
        private Page Create(string name, List<Page> created)
        {
            var (view, viewModel) = _container.PageFor(name);
            var page = (Page)_container.Resolve(view);
            if (viewModel != null && !page.IsSet(BindableObject.BindingContextProperty))
            {
                page.BindingContext = _container.Resolve(viewModel, new Dictionary<Type, object> { [typeof(INavigationService)] = For(page) });
            }
            if (page is NavigationPage navigation) navigation.Popped += OnNavigationPopped;
            created.Add(page);
            return page;
        }

        private void OnNavigationPopped(object sender, NavigationEventArgs e) => OnPoppedElsewhere(e.Page);

        private static void NavigatedFrom(Page page, INavigationParameters parameters)
        {
            foreach (var aware in Targets(page).OfType<INavigatedAware>()) aware.OnNavigatedFrom(parameters);
        }

        private static void NavigatedTo(Page page, INavigationParameters parameters)
        {
            foreach (var aware in Targets(page).OfType<INavigatedAware>()) aware.OnNavigatedTo(parameters);
        }

        /// <summary>Calls Destroy on the page's view model and on those of every page inside it.</summary>
        private void Destroy(Page page)
        {
            if (page == null) return;
            var inner = page is NavigationPage navigation ? navigation.Navigation.NavigationStack.Reverse()
                : page is MasterDetailPage master ? new[] { master.Detail, master.Master }
                : page is TabbedPage tabbed ? tabbed.Children
                : Enumerable.Empty<Page>();
            foreach (var child in inner.ToList()) Destroy(child);

            if (page is NavigationPage popped) popped.Popped -= OnNavigationPopped;
            foreach (var destructible in Targets(page).OfType<IDestructible>()) destructible.Destroy();
        }

        /// <summary>The page and the view model it holds (a BindingContext it inherited is not its own).</summary>
        private static IEnumerable<object> Targets(Page page)
        {
            if (page == null) yield break;
            yield return page;
            if (page.IsSet(BindableObject.BindingContextProperty) && page.BindingContext != null && !ReferenceEquals(page.BindingContext, page))
            {
                yield return page.BindingContext;
            }
        }
    }
}
