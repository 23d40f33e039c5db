namespace VelraTor.Core.Services
{
    /// <summary>
    /// Criteria of an offer search. Latitude and Longitude stay null until the user's position is
    /// known; StoreId limits the search to one store.
    /// </summary>
    public class OfertaSearchParam
    {
        public int Page { get; set; } = 1;

        public string Search { get; set; }

        public OfertaSearchOrder OrderBy { get; set; }

        public int DistanceKm { get; set; } = 50;

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public int? StoreId { get; set; }

        /// <summary>A copy to change, such as on the filter screen, leaving this one as it was.</summary>
        public OfertaSearchParam Copia() => (OfertaSearchParam)MemberwiseClone();
    }
}
