using VelraTor.Core.Models;
using Xamarin.Forms;

namespace VelraTor.Consumidor.Views.Store
{
    /// <summary>
    /// Picks the row view for each item of the store details list by the item's runtime type. An
    /// Oferta uses the offer row, a Seguidor the follower row and an AboutListItemType the about
    /// row. Every other item, including LocationListItemType, falls through to the location row.
    /// Each template is a public property, so it can be replaced from XAML or code.
    /// </summary>
    public class StoreTabTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Tab1Template { get; set; }
        public DataTemplate Tab2Template { get; set; }
        public DataTemplate Tab3Template { get; set; }
		public DataTemplate Tab4Template { get; set; }

        public StoreTabTemplateSelector()
        {
            // A ListView needs cells, so each row view is wrapped in a ViewCell.
            Tab1Template = new DataTemplate(() => new ViewCell { View = new OfertaListItemTemplate() });
            Tab2Template = new DataTemplate(() => new ViewCell { View = new FollowerListItemTemplate() });
            Tab3Template = new DataTemplate(() => new ViewCell { View = new AboutTemplate() });
            Tab4Template = new DataTemplate(() => new ViewCell { View = new LocationTemplate() });
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is Oferta)
            {
                return Tab1Template;
            }
            else if (item is Seguidor)
            {
                return Tab2Template;
            }
            else if (item is AboutListItemType)
            {
                return Tab3Template;
            }

            // The fallback branch, which has no type check.
            return Tab4Template;
        }
    }
}
