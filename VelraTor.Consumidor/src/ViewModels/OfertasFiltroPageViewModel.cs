using System;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using VelraTor.Core.Services;

namespace VelraTor.Consumidor.ViewModels
{
	/// <summary>
	/// ViewModel da tela de filtro de ofertas
	/// </summary>
	public class OfertasFiltroPageViewModel : ViewModelBase, INavigatedAware, IDestructible
	{
		private UserLocationService _userLocationService = null;

		#region Commands
		public DelegateCommand CloseCommand { get; private set; }
		public DelegateCommand<string> SortCommand { get; private set; }
		public DelegateCommand ApplyCommand { get; private set; }
		public DelegateCommand ResetCommand { get; private set; }
		#endregion

		#region Properties

		public OfertaSearchParam SearchParams { get; private set; } = null;
		private bool _geoLocationEnabled = false;
		private bool _cityFound = false;

		/// <summary>
		/// Se a geolocalização está habilitada
		/// </summary>
		public bool GeolocationEnabled { 
			get => _geoLocationEnabled; 
			set => SetProperty(ref _geoLocationEnabled, value); 
		}

		/// <summary>
		/// Se a cidade do usuário foi localizada via geolocalização
		/// Se nao for possível localizar o usuário via geolocalização
		/// todas as distancia serão marcadas como 50
		/// </summary>
		public bool CityFound { 
			get => _cityFound; 
			set => SetProperty(ref _cityFound, value); 
		}

		private string _city;
		public string City { 
			get => _city; 
			set => SetProperty(ref _city, value);
		}

		private string _closestFirstState;
		public string ClosestFirstState { 
			get => _closestFirstState; 
			set => SetProperty(ref _closestFirstState, value);
		}

		private string _lowestFirstState;
		public string LowestFirstState { 
			get => _lowestFirstState; 
			set => SetProperty(ref _lowestFirstState, value);
		}

		private string _highestFirstState;
		public string HighestFirstState { 
			get => _highestFirstState; 
			set => SetProperty(ref _highestFirstState, value);
		}

		private int _distance;
		public int Distance { 
			get => _distance; 
			set {
				SetProperty(ref _distance, value);
				// Setting Distance also writes to SearchParams, so SearchParams must be non-null
				// first. OnNavigatedTo assigns it before setting Distance, and setting Distance
				// before navigation would throw NullReferenceException.
				SearchParams.DistanceKm = value;
			}
		}
		#endregion

		public OfertasFiltroPageViewModel(
			INavigationService navigationService, 
			IPageDialogService pageDialogService, 
			UserLocationService userLocationService) : base(navigationService, pageDialogService)
		{
			_userLocationService = userLocationService;

			SortCommand = new DelegateCommand<string>(ExecuteSort);
			CloseCommand = new DelegateCommand(ExecuteClose);
			ApplyCommand = new DelegateCommand(ExecuteApply);
			ResetCommand = new DelegateCommand(ExecuteReset);
		}

		#region Navigation
		private async void ExecuteClose() {
			// A null "filter" tells the list page the screen was closed without applying. The list
			// page then keeps its current parameters and skips the refresh.
			await NavigationService
				.GoBackAsync(new NavigationParameters { { "filter", null } });
		}

		private async void ExecuteApply() {
			// The list page adopts this object as its SearchParams and runs a refresh from page 1.
			await NavigationService
				.GoBackAsync(new NavigationParameters { 
					{ "filter", SearchParams } 
				});
		}

		private void ExecuteReset(){
			// Restores the defaults of 50 km and closest first. Going through ExecuteSort keeps the
			// three icon states in step with OrderBy.
			Distance = 50;
			ExecuteSort(((int)OfertaSearchOrder.Closest).ToString());
		}
		#endregion

		private void ExecuteSort(string sortValue)
		{
			// sortValue must be the integer text of an OfertaSearchOrder value, or int.Parse
			// throws. A value outside the three cases below sets OrderBy but leaves the icons
			// unchanged.
			SearchParams.OrderBy = (OfertaSearchOrder)int.Parse(sortValue);

			switch (SearchParams.OrderBy)
			{
				case OfertaSearchOrder.Closest:
					ClosestFirstState = "ico_filter_closest_on.png";
					LowestFirstState = "ico_filter_lowest.png";
					HighestFirstState = "ico_filter_highest.png";
					break;

				case OfertaSearchOrder.LowestPrice:
					SearchParams.OrderBy = OfertaSearchOrder.LowestPrice;

					ClosestFirstState = "ico_filter_closest.png";
					LowestFirstState = "ico_filter_lowest_on.png";
					HighestFirstState = "ico_filter_highest.png";
					break;

				case OfertaSearchOrder.HighestPrice:
					ClosestFirstState = "ico_filter_closest.png";
					LowestFirstState = "ico_filter_lowest.png";
					HighestFirstState = "ico_filter_highest_on.png";
					break;
			}
		}

		public void OnNavigatedFrom(INavigationParameters parameters)
		{
		}

		public void OnNavigatedTo(INavigationParameters parameters)
		{
			// Without a "filter" parameter, a fresh OfertaSearchParam with its default sort and
			// distance is used. The list page's one is copied, so closing without applying leaves
			// it as it was.
			SearchParams = parameters.GetValue<OfertaSearchParam>("filter")?.Copia();

			if(SearchParams == null) {
				SearchParams = new OfertaSearchParam();
			}

			// sort
			ExecuteSort(((int)SearchParams.OrderBy).ToString());

			// distance
			Distance = SearchParams.DistanceKm;

			// geolocation
			if(_userLocationService.Address != null){
				// When Address is null, City, CityFound and GeolocationEnabled keep their earlier
				// values, which are false and null on a new instance.
				City = _userLocationService.Address.Locality;
				CityFound = true;
				GeolocationEnabled = true;
			}
		}

		public void Destroy()
		{
			SortCommand = null;
			CloseCommand = null;
			_userLocationService = null;
		}
	}
}
