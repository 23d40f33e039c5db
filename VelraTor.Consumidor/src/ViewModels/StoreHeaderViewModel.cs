/*
 * Holds the tab header shared by store view models: four header colours, a follower counter, an
 * offer count and a title. A tab can be selected through ChangePageCommand or by calling
 * SetActiveIndex directly. Selecting it colours that tab's header blue and the rest white, records
 * CurrentIndex, and raises OnTabChanged so the derived view model can load the tab.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace VelraTor.Consumidor.ViewModels
{
    /// <summary>
    /// Carries the 1-based number of the tab just selected.
    /// </summary>
    public class TabChangedEventArgs : EventArgs
    {
        public int TabIndex { get; set; }
    }

    public class StoreHeaderViewModel : BindableBase
    {
        private Color _headerColor1;
        private Color _headerColor2;
        private Color _headerColor3;
        private Color _headerColor4;
        private string _followers;
        private int _offers;
        private string _title;

        public event EventHandler<TabChangedEventArgs> OnTabChanged;

        public StoreHeaderViewModel()
        {
            ChangePageCommand = new DelegateCommand<string>(SetActiveIndex);
        }

        public DelegateCommand<string > ChangePageCommand { get; }

        /// <summary>
        /// Set before OnTabChanged is raised, so handlers and loads still in flight compare against
        /// the new tab.
        /// </summary>
        public int CurrentIndex { get; private set; }

        public Color HeaderColor1
        {
            get { return _headerColor1; }
            set { SetProperty(ref _headerColor1, value); }
        }

        public Color HeaderColor2
        {
            get { return _headerColor2; }
            set { SetProperty(ref _headerColor2, value); }
        }

        public Color HeaderColor3
        {
            get { return _headerColor3; }
            set { SetProperty(ref _headerColor3, value); }
        }

        public Color HeaderColor4
        {
            get { return _headerColor4; }
            set { SetProperty(ref _headerColor4, value); }
        }

        public string Followers
        {
            get { return _followers; }
            set { SetProperty(ref _followers, value); }
        }

        public int Offers
        {
            get { return _offers; }
            set { SetProperty(ref _offers, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// Takes the index as text to match ChangePageCommand, and int.Parse throws on anything
        /// non-numeric. An index outside 1–4 leaves all four headers white but still updates
        /// CurrentIndex and raises the event.
        /// </summary>
        public void SetActiveIndex(string str)
        {
            var tabIndex = int.Parse(str);

            // The "Blue" colour must be defined in the application resources.
            var colorBlue = (Color)App.Instance.Resources["Blue"];
            var colorWhite = Color.White;
            HeaderColor1 = tabIndex == 1 ? colorBlue : colorWhite;
            HeaderColor2 = tabIndex == 2 ? colorBlue : colorWhite;
            HeaderColor3 = tabIndex == 3 ? colorBlue : colorWhite;
            HeaderColor4 = tabIndex == 4 ? colorBlue : colorWhite;

            CurrentIndex = tabIndex;
            OnTabChanged?.Invoke(this, new TabChangedEventArgs() { TabIndex = tabIndex });
        }
    }
}
