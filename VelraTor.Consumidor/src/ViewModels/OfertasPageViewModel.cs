using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using VelraTor.Controls;
using VelraTor.Core;
using VelraTor.Core.Models;
using VelraTor.Core.Services;
using VelraTor.Consumidor.Events;
using FFImageLoading;

namespace VelraTor.Consumidor.ViewModels
{
	/// <summary>
	/// View model da página de ofertas
	/// </summary>
	public class OfertasPageViewModel 
		: ViewModelBase, INavigatedAware, IDestructible
	{
		private IOfertaService _ofertaService = null;
		private IEventAggregator _eventAggregator = null;
		private UserLocationService _userLocationService = null;
		/// <summary>
		/// True from opening the filter until returning with "filter". While true, Destroy keeps
		/// the image memory cache.
		/// </summary>
		private bool _preventGC = false;
		/// <summary>
		/// Allows one like or dislike request at a time across all items. Taps during a request are
		/// dropped.
		/// </summary>
		private bool _liking = false;
		/// <summary>
		/// Cleared when the last page is reached. It is set back to true by a refresh and when
		/// returning from the filter screen.
		/// </summary>
		private bool _canLoadMore = true;

		#region Commands
		public DelegateCommand RefreshCommand { get; private set; }
		public DelegateCommand<Oferta> LoadMoreCommand { get; private set; }

		public DelegateCommand<Oferta> ViewItemCommand { get; private set; }
		public DelegateCommand SearchCommand { get; private set; }
		public DelegateCommand FilterCommand { get; private set; }
		public DelegateCommand<Oferta> LikeCommand { get; private set; }
		#endregion

		#region Bindable Properties

		public ObservableRangeCollection<Oferta> Items { get; private set; } = new ObservableRangeCollection<Oferta>();
		public OfertaSearchParam SearchParams { get; private set; } = null;

		private bool _emptyResult = false;

		/// <summary>
		/// Define se a mensagem de vazio da listagem foi mostrada
		/// </summary>
		public bool EmptyResult
		{
			get => _emptyResult;
			set => SetProperty(ref _emptyResult, value);
		}

		private string _title;

		public string Title
		{
			get => _title;
			set => SetProperty(ref _title, value);
		}

		private string _gettingLocation;

		public string GettingLocation
		{
			get => _gettingLocation;
			set => SetProperty(ref _gettingLocation, value);
		}
		#endregion

		#region Search properties

		string _searchText;

		public string SearchText
		{
			get { return _searchText; }
			set
			{
				SetProperty(ref _searchText, value);

				// Clearing the box after an applied search restores the unfiltered list. Clearing
				// it when no search was applied does not reload.
				if (!string.IsNullOrEmpty(LastSearch) && string.IsNullOrEmpty(value))
					ResetSearch();
			}
		}

		bool _isLoading;

		public bool IsLoading
		{
			get => _isLoading;
			set => SetProperty(ref _isLoading, value);
		}

		public void ResetSearch()
		{
			LastSearch = null;
			SearchParams.Search = string.Empty;

			// ExecuteRefresh returns at once while busy, so this reset can be dropped if a load is
			// already running.
			RefreshCommand.Execute();
		}

		public string LastSearch { get; set; }
		#endregion

		#region Callbacks
		/// <summary>
		/// Callback para fazer a página scrollar para o topo
		/// </summary>
		public Action<Oferta> ScrollTopLV { get; internal set; }
		#endregion

		#region Constructor
		public OfertasPageViewModel(
			ILoggerFacade logger,
			INavigationService navigationService,
			IPageDialogService pageDialogService,
			IOfertaService ofertaService,
			IEventAggregator eventAggregator,
			UserLocationService userLocationService) : base(logger, navigationService, pageDialogService)
		{
			_eventAggregator = eventAggregator;
			_ofertaService = ofertaService;
			_userLocationService = userLocationService;

			RefreshCommand = new DelegateCommand(ExecuteRefresh);
			LoadMoreCommand = new DelegateCommand<Oferta>(ExecuteLoadMore);
			ViewItemCommand = new DelegateCommand<Oferta>(ExecuteViewItem);
			SearchCommand = new DelegateCommand(ExecuteSearch);
			FilterCommand = new DelegateCommand(ExecuteOpenFilter);
			LikeCommand = new DelegateCommand<Oferta>(ExecuteLike);

			SearchParams = new OfertaSearchParam();
		}
		#endregion

		#region Navigation
		private async void ExecuteOpenFilter()
		{
			_preventGC = true;

			await NavigationService
				.NavigateAsync("OfertasFiltroPage", new NavigationParameters
				{
					{ "filter", SearchParams }
				}, useModalNavigation: true, animated: true);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Carrega ofertas
		/// </summary>
		private async void ExecuteRefresh()
		{
			// Only one refresh runs at a time; a call made while busy is ignored, not queued.
			if (IsBusy) return;

			Busy();

			try
			{
				// Refresh always restarts at page 1, so the next load-more asks for page 2.
				SearchParams.Page = 1;
				_canLoadMore = true;

				var resultado = await _ofertaService
					.CarregarPaginado(SearchParams);

				// Items are replaced only after the request succeeds. On failure the previous list
				// stays shown.
				Items.Clear();
				Items.AddRange(resultado.Data);

				EmptyResult = !resultado.Data.Any();

				// First() would throw on an empty list, so the scroll runs only when there are
				// results.
				if(!EmptyResult)
					ScrollTopLV?.Invoke(Items.First());
			}

			catch (APIInvalidCredentialsException ex)
			{
				Log(ex.ToString(), "ExecuteRefresh");
				_eventAggregator.GetEvent<LoginInvalido>().Publish();
			}

			catch (Exception e)
			{
				Log(e.ToString(), "ExecuteRefresh");
				Crashes.TrackError(e);
				await ShowError();
			}

			finally
			{
				NotBusy();
			}
		}

		/// <summary>
		/// Executa a ação de carregar mais ofertas
		/// </summary>
		private async void ExecuteLoadMore(Oferta item)
		{
			// Blocks overlapping page requests. The check that follows reads Items[Count - 1], so
			// this expects Items to hold at least one offer.
			if (IsLoading || !_canLoadMore) return;

			// tem que ser a ultima oferta para dar load
			if (item != Items[Items.Count - 1]) return;

			// inicia a requisição
			IsLoading = true;

			try
			{
				// The page number is advanced before the request, for example from 1 to 2 after a
				// refresh.
				SearchParams.Page++;

				var resultado = await _ofertaService.CarregarPaginado(SearchParams);

				// A refresh started meanwhile put the page back to 1: this page belongs to the list
				// it replaces.
				if (resultado.CurrentPage != SearchParams.Page) return;

				// adiciona aos itens para exibir
				Items.AddRange(resultado.Data);

				// desativa se chegou na ultima página
				_canLoadMore = resultado.CurrentPage < resultado.LastPage;
			}
			catch (APIInvalidCredentialsException)
			{
				_eventAggregator.GetEvent<LoginInvalido>().Publish();
			}
			catch (Exception e)
			{
				// The failed page is asked for again on the next scroll.
				SearchParams.Page--;
				Logger.Log(e.ToString(), Category.Exception, Priority.None);
				Crashes.TrackError(e);
				await ShowError();
			}
			finally
			{
				IsLoading = false;
			}
		}

		private async void ExecuteViewItem(Oferta item)
		{
			await NavigationService
				.NavigateAsync("OfertaDetailPage", new NavigationParameters {
					{ "ofertaId", item.ID },
					{ "searchFilter", SearchParams },
				});
		}

		private void ExecuteSearch()
		{
			SearchParams.Search = SearchText;
			if (!string.IsNullOrEmpty(SearchText))
				LastSearch = SearchText;

			RefreshCommand.Execute();
		}

		private async void ExecuteLike(Oferta item)
		{
			if (_liking) return;
			_liking = true;

			try
			{
				if (item.Curtiu)
				{
					// Like and Dislike return the new like count. Curtiu is flipped only after the
					// call succeeds, so on an exception the item keeps its previous state.
					item.Curtidas = await _ofertaService.Dislike(item.ID);
					item.Curtiu = false;
				}
				else
				{
					item.Curtidas = await _ofertaService.Like(item.ID);
					item.Curtiu = true;
				}
			}
			catch (APIInvalidCredentialsException)
			{
				_eventAggregator.GetEvent<LoginInvalido>().Publish();
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}
			finally
			{
				_liking = false;
			}
		}

		/// <summary>
		/// Obtém localização do usuário.
		/// Se conseguir obter, passa para os parametros de pesquisa.
		/// Se não conseguir remove os parametros de pesquisa para não filtrar
		/// de maneira errada (a API considera só um parametro para filtrar)
		/// </summary>
		/// <param name="searchParams"></param>
		private async Task GetUserLocation(OfertaSearchParam searchParams)
		{
			try
			{
				Logger.Log("Obtendo localização...", Category.Info, Priority.None);

				// Only Ok copies coordinates. Any other result leaves Latitude and Longitude as
				// they were. Exceptions are logged and not rethrown, so the first search still
				// runs.
				var result = await _userLocationService.GetLocationAsync();

				if(result == UserLocationService.LocationResultEnum.Ok)
				{
					Logger.Log("Localização obtida", Category.Info, Priority.None);

					searchParams.Latitude = _userLocationService.Position.Latitude;
					searchParams.Longitude = _userLocationService.Position.Longitude;
				} 
				else {
					Logger.Log("Localização não obtida", Category.Info, Priority.None);
				}
			}
			catch (Exception e)
			{
				Logger.Log("Erro ao obter localização", Category.Info, Priority.None);
				Logger.Log(e.Message, Category.Exception, Priority.None);
				Logger.Log(e.StackTrace, Category.Exception, Priority.None);
			}
		}
		#endregion

		/// <summary>
		/// Quando navegou da página
		/// </summary>
		/// <param name="parameters">Parametros</param>
		public void OnNavigatedFrom(INavigationParameters parameters)
		{
		}

		/// <summary>
		/// Quando é direcionado para essa página
		/// </summary>
		/// <param name="parameters">Parametros</param>
		public async void OnNavigatedTo(INavigationParameters parameters)
		{
			var search = true;

			// se for uma busca em ofertas, sempre correr o search
			if (parameters.ContainsKey("search")){
				// A "search" parameter sets both the query and the title, and always triggers a
				// refresh.
				SearchParams.Search = Title = parameters.GetValue<string>("search");
			}
			// se for do filtro, só executa a busca se receber os dados
			// (the coupon page also sends a "filter": its list tab, a string, not meant here)
			else if (parameters.ContainsKey("filter") && parameters["filter"] is OfertaSearchParam or null)
			{
				// Back from the filter: the cache may be cleared again, and paging restarts for
				// the new result set.
				_preventGC = false;
				_canLoadMore = true;

				var fs = parameters.GetValue<OfertaSearchParam>("filter");

				if (fs != null){
					SearchParams = fs;
				}
				else{
					// A null filter means it was closed without applying, so the current list is
					// kept.
					search = false;
				}
			}
			// criação normal da página
			else
			{
				// A fresh parameter set on normal creation. Location is awaited before the first
				// refresh so coordinates are included when available.
				SearchParams = new OfertaSearchParam();

				// tenta obter para pesquisar mais rápido
				await GetUserLocation(SearchParams);

				Title = "Ofertas";
			}

			if(search)
				RefreshCommand.Execute();
		}

		/// <summary>
		/// Chamado ao remover esta tela, para destruir caso necessário
		/// </summary>
		public void Destroy()
		{
			_eventAggregator = null;
			_ofertaService = null;
			RefreshCommand = null;
			LoadMoreCommand = null;
			ViewItemCommand = null;
			SearchCommand = null;
			FilterCommand = null;

			// Skipped while the filter screen opened from here has not returned.
			if(!_preventGC){
				ImageService.Instance.InvalidateMemoryCache();
			}
		}
	}
}
