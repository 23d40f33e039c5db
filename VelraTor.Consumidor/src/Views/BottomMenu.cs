/*
 * Builds a five-tab bottom bar: a row of icons above a thin row of bars, with one column per entry
 * of the parallel icon and page arrays. Tapping a tab publishes the matching page string through
 * BottomMenuChanged, and App performs the navigation. Active styling changes only when SelectIndex
 * or a SelectTab method is called, which also sets the index the tap handler compares against. A
 * red dot over the last column shows unread notifications, first from the count cached in settings
 * and then from UserNotificationCountUpdated events.
 */
using NControl.Abstractions;
using NControl.Controls;
using Plugin.Iconize;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Runtime.CompilerServices;
using VelraTor.Consumidor.Events;
using Xamarin.Forms;

namespace VelraTor.Consumidor.Views
{
    public class BottomMenu : Grid
    {
        /// <summary>
        /// Starts at 0, matching the offers tab that AddMenuItem styles as active; taps on the
        /// current index are ignored.
        /// </summary>
        int _selectedIndex;

        private readonly Style _defaultButtonStyle;
        private readonly Style _activeButtonStyle;
        private readonly Style _defaultBarStyle;
        private readonly Style _activeBarStyle;
        private IEventAggregator _eventAggregator;
        private BoxView[] _bars;

        /// <summary>
        /// Index i here, in _pages, in _buttons and in _bars all describe the same tab, so these
        /// must keep the same length and order.
        /// </summary>
        private readonly string[] _icons = new string[] { 
            "md-local-offer", 
            "md-store", 
            "md-playlist-add-check", 
            "md-loyalty", 
            "md-notifications" 
        };

        /// <summary>
        /// The query string travels inside the page string, which App appends to the master-detail
        /// route, so tabs 1 and 2 open the same store list with fav false or true.
        /// </summary>
        private readonly string[] _pages = new string[] {
            nameof(OfertasPage),
            $"{nameof(StoreListPage)}?fav=false",
            $"{nameof(StoreListPage)}?fav=true",
            nameof(CupomListPage),
            nameof(NotificacoesPage)
        };

        private Plugin.Iconize.IconImage[] _buttons;
        private NControlView _redDot;

        public BottomMenu()
        {
            _defaultButtonStyle = this.GetRes<Style>("BottomMenuDefault");
            _activeButtonStyle = this.GetRes<Style>("BottomMenuActive");

            _defaultBarStyle = this.GetRes<Style>("BottomMenuDefaultBar");
            _activeBarStyle = this.GetRes<Style>("BottomMenuActiveBar");

            _eventAggregator = App.Instance.Container.Resolve<IEventAggregator>();

            this.BackgroundColor = Color.Transparent;
            this.RowSpacing = 0;
            this.ColumnSpacing = 0;
            this.CreateMenu();
        }

        protected override void OnRemoved(View view)
        {
            base.OnRemoved(view);

            _eventAggregator?
                .GetEvent<UserNotificationCountUpdated>()
                .Unsubscribe(OnUserNotificationCountUpdated);
        }

        private T GetRes<T>(string key)
        {
            // Reads the application-level resource dictionary; a missing key throws.
            return (T)App.Instance.Resources[key];
        }

        private void CreateMenu()
        {
            // Row 0 holds the 45-unit icons and row 1 the 5-unit bars, while the five star columns
            // split the width equally.
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });

            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var col = 0;
            _buttons = new Plugin.Iconize.IconImage[_icons.Length];
            _bars = new BoxView[_icons.Length];

            foreach (var icon in this._icons)
            {
                this.AddMenuItem(icon, col);
                this.AddBottomBorder(col);
                col++;
            }

            // The dot must exist before CheckNotifications and the subscription, because the count
            // handler returns early while it is null.
            AddRedDot();
            CheckNotifications();

            _eventAggregator = App.Instance.Container.Resolve<IEventAggregator>();
            _eventAggregator
                .GetEvent<UserNotificationCountUpdated>()
                .Subscribe(this.OnUserNotificationCountUpdated);
        }

        private void AddRedDot()
        {
            var fillColor = this.GetRes<Color>("Pink").ToNColor();
            this._redDot = new NControl.Abstractions.NControlView((canvas, rect) =>
            {
                NGraphics.CanvasEx.FillEllipse(canvas, rect, fillColor);
            })
            {
                IsVisible = false,
                HeightRequest = 8,
                WidthRequest = 8,
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End
            };

            // Sits in the last column of row 0, over the notifications icon; the start/end options
            // and margin 10 put it near the top-right corner.
            this.Children.Add(_redDot, this._icons.Length - 1, 0);
        }

        private void AddMenuItem(string icon, int col)
        {
            this._buttons[col] = new IconImage
            {
                Icon = icon,
                Style = (col == 0) ? this.GetRes<Style>("BottomMenuActive") : this.GetRes<Style>("BottomMenuDefault")
            };

            // The column index is the command parameter, which ExecuteMenuTap casts back to int.
            this._buttons[col].GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(this.ExecuteMenuTap),
                CommandParameter = col
            });
            this.Children.Add(_buttons[col], col, 0);
        }

        private void AddBottomBorder(int col)
        {
            _bars[col] = new BoxView
            {
                Style = (col == 0) ? this.GetRes<Style>("BottomMenuActiveBar") : this.GetRes<Style>("BottomMenuDefaultBar")
            };

            this.Children.Add(_bars[col], col, 1);
        }

        private void ExecuteMenuTap(object p)
        {
            var index = (int)p;

            // Disabled buttons and the already selected tab publish nothing.
            if (_selectedIndex == index || !this._buttons[index].IsEnabled)
            {
                return;
            }

            _eventAggregator
                .GetEvent<BottomMenuChanged>()
                .Publish(this._pages[index]);
        }

        private void OnUserNotificationCountUpdated(int countUnread)
        {
            if (this._redDot == null)
            {
                return;
            }

            // Counts can arrive from App's background task, so visibility is set on the main
            // thread; any count above zero shows the dot.
            Device.BeginInvokeOnMainThread(() =>
            {
                _redDot.IsVisible = countUnread > 0;
            });
        }

        private void CheckNotifications()
        {
            var countStr = SettingsManager.Get(SettingsKey.NotificationCounter, null);
            if (countStr != null)
            {
                // App stores the count with int.ToString, so it parses straight back.
                var count = Convert.ToInt32(countStr);
                OnUserNotificationCountUpdated(count);
            }
        }

        public void SelectIndex(int selectedIndex)
        {
            _selectedIndex = selectedIndex;

            // Only enabled buttons are reset to the default style, but the selected one is then
            // styled active regardless; an index outside 0 to 4 throws.
            for (var i = 0; i < _buttons.Length; i++)
            {
                if (_buttons[i].IsEnabled)
                {
                    _buttons[i].Style = _defaultButtonStyle;
                    _bars[i].Style = _defaultBarStyle;
                }
            }

            _buttons[selectedIndex].Style = _activeButtonStyle;
            _bars[selectedIndex].Style = _activeBarStyle;
        }

        /// <summary>
        /// The fixed indexes follow the _pages order: 0 offers, 1 stores, 2 favourite stores, 3
        /// coupons, 4 notifications.
        /// </summary>
        public void SelectTabOfertas()
        {
            SelectIndex(0);
        }

        public void SelectTabStores()
        {
            SelectIndex(1);
        }

        public void SelectTabFavStores()
        {
            SelectIndex(2);
        }

        public void SelectTabCoupons()
        {
            SelectIndex(3);
        }

        public void SelectTabNotifications()
        {
            SelectIndex(4);
        }
    }
}
