namespace VelraTor.Core.Models
{
    /// <summary>
    /// Named only by a service interface that the consumer app does not call.
    /// </summary>
    public class Assinatura
    {
    }
}
