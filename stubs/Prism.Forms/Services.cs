// Stand-in for Prism.Forms' Prism.Services.IPageDialogService and Prism.Common.PageUtilities (the
// page on top, also used by the phone's stand-in). The package is not served here.
#pragma warning disable CS0618 // MasterDetailPage is what the app uses
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Common
{
    public static class PageUtilities
    {
        /// <summary>
        /// The page on top: the top of mainPage's modal stack if any (else mainPage), then down through MasterDetailPage.Detail, NavigationPage.CurrentPage and
        /// TabbedPage.CurrentPage.
        /// </summary>
        public static Page GetCurrentPage(Page mainPage)
        {
            var top = mainPage?.Navigation.ModalStack.LastOrDefault() ?? mainPage;
            return Innermost(top);
        }

        /// <summary>The page shown inside a container page (the page itself if it is none).</summary>
        internal static Page Innermost(Page page)
        {
            while (true)
            {
                var inner = page is MasterDetailPage master ? master.Detail
                    : page is NavigationPage navigation ? navigation.CurrentPage
                    : page is TabbedPage tabbed ? tabbed.CurrentPage
                    : null;
                if (inner == null) return page;
                page = inner;
            }
        }
    }
}

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    /// <summary>Shows the alert or action sheet over the page on top.</summary>
    internal sealed class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton)
            => Top().DisplayAlert(title, message, cancelButton);

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
            => Top().DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);

        private static Page Top() => Common.PageUtilities.GetCurrentPage(Application.Current?.MainPage)
            ?? throw new InvalidOperationException("There is no page to show a dialog on.");
    }
}
