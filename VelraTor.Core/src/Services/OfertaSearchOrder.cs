/*
 * Sort orders for offer searches: nearest first, lowest price or highest price.
 */
namespace VelraTor.Core.Services
{
    public enum OfertaSearchOrder
    {
        Closest,
        LowestPrice,
        HighestPrice
    }
}
