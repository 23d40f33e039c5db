/*
 * A company in a following list. Only IsFollowing raises change notifications, so toggling it
 * updates a bound view while the counts stay as loaded.
 */
using Prism.Mvvm;

namespace VelraTor.Core.Models
{
    public class EmpresaSeguindo : BindableBase
    {
        private bool _isFollowing;

        public int ID { get; set; }

        public string Nome { get; set; }

        public string LogoUrl { get; set; }

        public int Seguidores { get; set; }

        public int TotalOfertas { get; set; }

        public bool IsFollowing
        {
            get { return _isFollowing; }
            set { SetProperty(ref _isFollowing, value); }
        }
    }
}
