/*
 * Checks paging of the offers list. Pages hold ten rows sorted by distance, a scroll appends the
 * next page, and pull-to-refresh reloads page one with fresh server data. The short last page
 * stops further requests until a refresh, and a phone far from every store gets the empty state.
 */
using System;
using VelraTor.Consumidor.ViewModels;
using VelraTor.Consumidor.Views;
using Xunit;

namespace VelraTor.Tests
{
    public class J06OfertasTests : PhoneTest
    {
        [Fact]
        public void J06_Offers_FirstPageNearby_ScrollLoadsTheNextPage_PullToRefreshReloads()
        {
            Abrir(Demo);
            Em<OfertasPage>();
            Mostra("list ListView: 10 rows");
            Mostra("· picture https://mellanex.example/img/o1a.jpg | Café espresso duplo | Café Curitibano"); // the nearest store first

            Do("scroll");
            Mostra("list ListView: 20 rows");

            // Editing the server row before the refresh shows that the list is fetched again
            // rather than kept.
            Server.Data.Oferta(1).Titulo = "Café espresso triplo";
            Do("refresh");
            Mostra("list ListView: 10 rows");
            Mostra("o1a.jpg | Café espresso triplo | Café Curitibano");
        }

        [Fact]
        public void J06_LastPage_StopsLoadMore_UntilARefresh()
        {
            Abrir(Demo);
            Mostra("list ListView: 10 rows");
            Do("scroll");
            Do("scroll");
            // Two scrolls give pages 2 and 3: 10 + 10 + 4 = 24 rows, so page 3 is short and marks
            // the end.
            Mostra("list ListView: 24 rows"); // the Ponta Grossa store, 100 km away, never shows
            Assert.DoesNotContain("Óculos", Phone.Screen());

            Do("scroll");
            Assert.Equal(3, Vm<OfertasPageViewModel>().SearchParams.Page); // no page 4 asked for
            Mostra("list ListView: 24 rows");

            Do("refresh");
            Mostra("list ListView: 10 rows");
            Do("scroll");
            Mostra("list ListView: 20 rows");
        }

        [Fact]
        public void J06_FarFromEveryStore_ShowsTheEmptyState()
        {
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "-3.1190,-60.0217"); // Manaus
            Abrir(Demo);

            Em<OfertasPage>();
            Mostra("Nenhuma oferta encontrada.");
            Mostra("list ListView: 0 rows");
        }
    }
}
