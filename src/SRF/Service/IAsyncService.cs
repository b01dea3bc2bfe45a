/*
 * Contract exposing a single read-only IsLoaded flag for a service.
 */
namespace SRF.Service
{
    public interface IAsyncService
    {
        bool IsLoaded { get; }
    }
}
