/*
 * Common contract for request DTOs: each request carries the RequestComesFromAbal flag.
 */
namespace Braranex.Aves.RemoteTasks.LegacyTools.DTOs.Requests
{
    public interface IRequestDTO
    {
        bool RequestComesFromAbal { get; set; }
    }
}
