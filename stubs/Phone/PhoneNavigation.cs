// Stand-in for the Android Forms platform's navigation: it holds the app's modal pages, and a new
// main page starts with none, as the platform's new root does on the phone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GalbeRio.Stubs.Phone
{
    class PhoneNavigation : INavigation
    {
        readonly List<Page> _modals = new List<Page>();

        public IReadOnlyList<Page> ModalStack => _modals.ToList();

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        /// <summary>Drops the modal pages, when the app sets a new main page.</summary>
        public void Reset() => _modals.Clear();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            _modals.Add(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            var page = _modals.Last();
            _modals.RemoveAt(_modals.Count - 1);
            return Task.FromResult(page);
        }

        // Like the phone's platform, pages are pushed only inside a NavigationPage.
        public Task PushAsync(Page page) => throw NotGlobal();

        public Task PushAsync(Page page, bool animated) => throw NotGlobal();

        public Task<Page> PopAsync() => throw NotGlobal();

        public Task<Page> PopAsync(bool animated) => throw NotGlobal();

        public Task PopToRootAsync() => throw NotGlobal();

        public Task PopToRootAsync(bool animated) => throw NotGlobal();

        public void InsertPageBefore(Page page, Page before) => throw NotGlobal();

        public void RemovePage(Page page) => throw NotGlobal();

        static Exception NotGlobal() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
    }
}
