/*
 * Checks search and the filter page against the offers list. A search narrows the list, and
 * clearing the bar restores the first page. Applying a filter reloads from page one with the
 * chosen sort and distance. Closing or resetting the filter leaves the list's own criteria in
 * place. The city label on the filter page depends on the phone's address, which one test clears
 * through DEVICE_ADDRESS.
 */
using System;
using VelraTor.Consumidor.Views;
using Xunit;

namespace VelraTor.Tests
{
    public class J07BuscaFiltroTests : PhoneTest
    {
        /// <summary>The offers list starts with this offer (its picture, then its title).</summary>
        private void Primeira(string oferta) => Mostra("rows" + Environment.NewLine + "  · picture https://mellanex.example/img/" + oferta);

        [Fact]
        public void J07_SearchNarrowsAndClearingRestores_FilterApplyReloadsFromPageOne()
        {
            Abrir(Demo);
            Do("tap Buscar");
            Do("type searchBar queijo");
            Do("search searchBar");
            Mostra("list ListView: 3 rows");
            Mostra("o19a.jpg | Queijo colonial (kg)");
            // With no text the bar is cleared, and the unfiltered first page of ten must come
            // back.
            Do("type searchBar");
            Mostra("list ListView: 10 rows");

            Do("scroll");
            Mostra("list ListView: 20 rows");
            Do("tap Filtrar");
            Em<OfertasFiltroPage>();
            Mostra("Curitiba"); // the city of the phone's address
            Do("tap Maior preço");
            Do("tap Aplicar");
            Em<OfertasPage>();
            // Applying resets to a single page of ten even though twenty rows were loaded before.
            Mostra("list ListView: 10 rows");
            Primeira("o12a.jpg | Tênis de corrida");

            Do("tap Filtrar");
            Do("type slider 1");
            Do("tap Menor preço");
            Do("tap Aplicar");
            Mostra("list ListView: 9 rows"); // only the café is within 1 km
            Primeira("o1a.jpg | Café espresso duplo");
        }

        [Fact]
        public void J07_Filter_CloseKeepsTheList_ResetRestoresDefaults_NoCityWithoutAddress()
        {
            Environment.SetEnvironmentVariable("DEVICE_ADDRESS", null);
            Abrir(Demo);
            Mostra("list ListView: 10 rows");
            Do("scroll");
            Do("tap Filtrar");
            Assert.DoesNotContain("Curitiba", Phone.Screen());
            Do("type slider 1");
            Do("tap Maior preço");
            Do("tap Limpar");
            // After Limpar the distance is back at its 50 km default, although the slider had been
            // set to 1.
            Mostra("Distância: 50 km");
            Do("tap Fechar");

            Em<OfertasPage>();
            // Closing keeps both loaded pages, so the list was not reloaded.
            Mostra("list ListView: 20 rows");
            Do("refresh");
            Primeira("o1a.jpg | Café espresso duplo"); // closest first again
        }

        [Fact]
        public void J07_SortAndDistanceChangedThenClosed_LeaveTheListsCriteria()
        {
            Abrir(Demo);
            Mostra("list ListView: 10 rows");
            Do("tap Filtrar");
            Do("type slider 1");
            Do("tap Maior preço");
            Do("tap Fechar");
            Do("refresh");
            Mostra("list ListView: 10 rows");
            Primeira("o1a.jpg | Café espresso duplo");
        }
    }
}
