/*
 * Wraps a UserNotification for a list row, adding a bindable read flag and the avatar image the
 * row shows.
 */
using Prism.Mvvm;
using VelraTor.Core.Models;

namespace VelraTor.Consumidor.Models
{
    public class UserNotificationListItem : BindableBase
    {
        public UserNotificationListItem(UserNotification data)
        {
            this.Data = data;
            // Read is copied once here, and setting it later changes only this wrapper, not
            // Data.Read.
            this.Read = data.Read;
        }

        public UserNotification Data { get; set; }

        private bool _read;
        public bool Read
        {
            get => _read;
            set => SetProperty(ref _read, value);
        }

        /// <summary>
        /// Returns null when there is no data or no sender. A sender of User.UserType shows their
        /// own photo; otherwise a notification tied to an offer shows that offer company's logo,
        /// and anything else falls back to the sender's photo.
        /// </summary>
        public string AvatarUrl
        {
            get
            {
                if (Data == null) return null;
                if (Data.Remetente == null) return null;

                if (Data.Remetente.Type == User.UserType) return Data.Remetente.PhotoUrl;
                if (Data.Oferta != null) return Data.Oferta?.Empresa.LogoUrl;

                return Data.Remetente.PhotoUrl;
            }
        }
    }
}
