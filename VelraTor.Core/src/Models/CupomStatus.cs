/*
 * Coupon states; members take the values 0 to 3 in declared order, so reordering them changes any
 * stored number.
 */
namespace VelraTor.Core.Models
{
    public enum CupomStatus
    {
        Usado,
        Devolvido,
        Expirado,
        Disponivel
    }
}
