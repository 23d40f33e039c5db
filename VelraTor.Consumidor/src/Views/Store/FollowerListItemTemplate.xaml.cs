/*
 * Code-behind for the store follower row view, which only loads its compiled XAML layout.
 */
using Prism.Commands;
using VelraTor.Consumidor.Helpers;
using VelraTor.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views.Store
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FollowerListItemTemplate : ContentView
    {
        public FollowerListItemTemplate()
        {
            InitializeComponent();
        }
    }
}
