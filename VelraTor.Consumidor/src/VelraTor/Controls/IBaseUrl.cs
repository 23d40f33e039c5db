namespace VelraTor.Controls
{
    /// <summary>
    /// The platform's base URL for local HTML content, registered in DependencyService.
    /// </summary>
    public interface IBaseUrl
    {
        string Get();
    }
}
