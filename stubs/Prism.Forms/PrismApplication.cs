// Stand-in for Prism.DryIoc.Forms' Prism.DryIoc.PrismApplication (the app's base class). The
// package is not served here.
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.DryIoc
{
    public abstract class PrismApplication : Application
    {
        /// <summary>
        /// Creates the container with the app-wide services (one IEventAggregator,
        /// IPageDialogService, INavigationService), runs the platform's
        /// RegisterTypes, then the app's, then OnInitialized. The subclass's constructor body runs
        /// after all of this.
        /// </summary>
        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = new SimpleContainer();
            Container = container;
            Navigator = new Navigator(container, this);
            NavigationService = Navigator.For(null);

            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterSingleton<IPageDialogService, PageDialogService>();
            container.RegisterInstance(NavigationService);

            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        /// <summary>The app's own navigation service: absolute paths, the first page, and relative moves from the page on top.</summary>
        public INavigationService NavigationService { get; }

        internal Navigator Navigator { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
