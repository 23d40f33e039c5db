/*
 * Finds the user's location and address for nearby offers. GetLocationAsync first runs
 * PermissionGranted, which checks and, if needed, requests location permission. It then takes a
 * last known or fresh position and reverse-geocodes it in GetAddress, which publishes the address
 * through the event aggregator. Position and Address keep the latest result for other readers, and
 * the enum tells the caller why no location was obtained.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Events;
using Prism.Services;
using VelraTor.Consumidor.Events;

namespace VelraTor.Consumidor
{
    public class UserLocationService
    {
        private IEventAggregator _eventAggregator;
        private IPageDialogService _pageDialogService;
        private const int GeoLocationTimeoutSeconds = 20;
        private const int GeoLocationDesirablePrecisionMeters = 100;
        /// <summary>
        /// Set only by GetLocationAsync and GetAddress, and reset to null when geolocation is off.
        /// </summary>
        public Address Address { get; private set; }
        public Position Position { get; private set; }

        public UserLocationService(IEventAggregator eventAggregator, IPageDialogService pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
        }

        public async Task<bool> PermissionGranted()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
            if (status == PermissionStatus.Granted)
            {
                return true;
            }
            else
            {
                
                // The explanatory alert appears only when the plugin reports that a rationale
                // should be shown, and it is shown before the system prompt.
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                {
                    await _pageDialogService.DisplayAlertAsync("Localização", "Este app precisa da sua localização para apresentar as ofertas próximas a você.", "OK");
                }

                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });
                return results[Permission.Location] == PermissionStatus.Granted;
            }
        }

        public async Task<LocationResultEnum>GetLocationAsync()
        {
            if (!await PermissionGranted())
                return LocationResultEnum.PermissionDenied;

            // Both flags must be true; otherwise the method reports GeolocationDisabled rather
            // than attempting a fix.
            if (CrossGeolocator.Current.IsGeolocationEnabled && CrossGeolocator.Current.IsGeolocationAvailable)
            {
                try
                {
					// The cached last known position is tried first to avoid waiting. Only when
					// none exists does it ask for a new fix, limited to GeoLocationTimeoutSeconds
					// (20 s).
					var position = await CrossGeolocator.Current.GetLastKnownLocationAsync();
					if (position == null)
					{
						position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(GeoLocationTimeoutSeconds));
					}
                    Position = position;
                    // The address lookup finishes before Ok is returned, so subscribers have the
                    // address by then. Exceptions from the geolocator or geocoder propagate to the
                    // caller.
                    await GetAddress(Position);

                    return LocationResultEnum.Ok;
                }
                catch(Exception)
                {
                    throw;
                }
            }
            else
            {
                // Clears earlier results so readers do not keep a position from before geolocation
                // was turned off.
                Position = null;
                Address = null;
                return LocationResultEnum.GeolocationDisabled;
            }
        }

        private async Task GetAddress(Position position)
        {
            var addresses = await CrossGeolocator.Current.GetAddressesForPositionAsync(position);
            // Takes the first geocoder match, or null if none, and the event is still published
            // with that null.
            Address = addresses.FirstOrDefault();

            _eventAggregator.GetEvent<UserAddressDiscovered>().Publish(this.Address);
        }

        public enum LocationResultEnum
        {
            PermissionDenied,
            GeolocationDisabled,
            Ok
        }
    }
}
