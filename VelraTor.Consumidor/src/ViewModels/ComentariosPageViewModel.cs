/*
 * Shows the comments for one offer, page by page from the comment service, and lets the user post
 * new ones. OnNavigatedTo reads the offer id from the "ofertaId" parameter, or goes back when it
 * is absent, then loads page 1. LoadMoreCommand fetches the next page when the last item is
 * reached, and ReplyCommand sends Mensagem and puts the returned comment at the top. The three
 * loaders share _page, _canLoadMore and the busy flag, so only one runs at a time. On leaving, the
 * page adds "isBack" to the outgoing parameters.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using VelraTor.Consumidor.Events;
using VelraTor.Controls;
using VelraTor.Core.Models;
using VelraTor.Core.Services;

namespace VelraTor.Consumidor.ViewModels
{
    public class ComentariosPageViewModel : ViewModelBase, INavigatedAware, IDestructible
    {
        private IComentarioService _comentarioService;
        private IEventAggregator _eventAggregator;
        private ObservableRangeCollection<Comentario> _items = new ObservableRangeCollection<Comentario>();
        /// <summary>
        /// Set only in OnNavigatedTo, and 0 until then.
        /// </summary>
        private int _ofertaId;
        /// <summary>
        /// _page is the last page fetched. _canLoadMore turns false once a page comes back empty,
        /// and a refresh resets both.
        /// </summary>
        private int _page = 1;
        private bool _canLoadMore = true;
        private DelegateCommand _refreshCommand;
        private DelegateCommand<Comentario> _loadMoreCommand;
        private DelegateCommand _replyCommand;
        private bool _emptyList;
        private bool _isLoading;
        private string _mensagem;
        private bool _isEditorPlaceholderVisible = true;

        public ComentariosPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            IEventAggregator eventAggregator, IComentarioService comentarioService)
            : base(navigationService, pageDialogService)
        {
            _comentarioService = comentarioService;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Created on first access and cached. The field is rebuilt if it is null, including after
        /// Destroy.
        /// </summary>
        public DelegateCommand RefreshCommand => _refreshCommand ?? 
            (_refreshCommand = new DelegateCommand(async () => await ExecuteRefresh()));

        public DelegateCommand<Comentario> LoadMoreCommand => _loadMoreCommand ?? 
            (_loadMoreCommand = new DelegateCommand<Comentario>(ExecuteLoadMore));

        public DelegateCommand ReplyCommand => _replyCommand ??
            (_replyCommand = new DelegateCommand(ExecuteReply));

        public ObservableRangeCollection<Comentario> Items => _items;

        public bool EmptyList
        {
            get => _emptyList;
            set => SetProperty(ref _emptyList, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public string Mensagem
        {
            get => _mensagem;
            set => SetProperty(ref _mensagem, value);
        }

        public bool IsEditorPlaceholderVisible
        {
            get => _isEditorPlaceholderVisible;
            set => SetProperty(ref _isEditorPlaceholderVisible, value);
        }

        private async Task ExecuteRefresh()
        {
            if (IsBusy) return;

            Busy();

            try
            {
                // Page 1 is fetched before the counters are reset, so a failed refresh leaves
                // paging as it was.
                var result = await _comentarioService.Carregar(_ofertaId, 1);
                _page = 1;
                _canLoadMore = true;

                // The list is replaced rather than appended to.
                Items.Clear();                
                Items.AddRange(result.Item2);

                // Drives the empty-state view. It is recomputed on refresh, and a sent comment
                // clears it.
                EmptyList = !Items.Any();                
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await ShowError();
            }

            // Also reached after an error, because the catch handles the exception and does not
            // rethrow.
            NotBusy();
        }

        /// <summary>
        /// Called for items as they appear, and only the item currently at the end of the list
        /// starts a load.
        /// </summary>
        private async void ExecuteLoadMore(Comentario item)
        {
            if (IsBusy || !_canLoadMore) return;

            if (item == Items[Items.Count() - 1])
            {
                Busy();

                try
                {
                    // Pre-increment: with _page at 1 this requests page 2, and _page stays at 2 on
                    // success.
                    var result = await _comentarioService.Carregar(_ofertaId, ++_page);

                    Items.AddRange(result.Item2);

                    // An empty page marks the end. It appends nothing and stops further loads
                    // until the next refresh.
                    if (result.Item2.Count == 0)
                    {
                        _canLoadMore = false;
                    }
                }
                catch (Exception ex)
                {                    
                    // The failed page is asked for again on the next scroll.
                    _page--;
                    Crashes.TrackError(ex);
                    await ShowError();
                }

                NotBusy();
            }
        }

        private async void ExecuteReply()
        {
            if (IsBusy) return;

            Busy();

            try
            {
                // Sends the text with the offer id taken from navigation. The result is the
                // created comment.
                var result = await _comentarioService.Enviar(Mensagem, _ofertaId);

                // Cleared only after a successful send, so a failed send keeps the text for
                // another try.
                Mensagem = string.Empty;
                // Inserting at index 0 puts the newest comment first without a reload.
                Items.Insert(0, result);
                EmptyList = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await ShowError();
            }

            NotBusy();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // "isBack" is the key the other view models here check so they can skip reloading when
            // returned to.
            parameters.Add("isBack", true);
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without an offer id nothing can load, so the page closes after the alert.
            if (!parameters.ContainsKey("ofertaId"))
            {
                await ShowError("Oferta não identificada");
                await NavigationService.GoBackAsync();
                return;
            }
                
            // Convert.ToInt32 accepts either an int or a numeric string.
            _ofertaId = Convert.ToInt32(parameters["ofertaId"]);

            await ExecuteRefresh();
        }

        /// <summary>
        /// Only drops references; the command properties would create new commands if they were
        /// read again.
        /// </summary>
        public void Destroy()
        {
            _comentarioService = null;
            _eventAggregator = null;
            _refreshCommand = null;
            _loadMoreCommand = null;
            _replyCommand = null;
        }
    }
}
