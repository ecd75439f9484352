// Stand-in for the platform client's response wrappers (the real client library is not served).
using System;

namespace Veldalin.Api.Wrappers
{
    public interface IVeldalinResponse
    {
        int RateLimitRemaining { get; }
        DateTimeOffset RateLimitResetTime { get; }
    }

    public interface IVeldalinResponse<out T> : IVeldalinResponse
    {
        T ResponseObject { get; }
        int TotalRecords { get; }
        int RateLimitCount { get; }
    }

    public class VeldalinResponse<T> : IVeldalinResponse<T>
    {
        public T ResponseObject { get; set; }
        /// <summary>The "Total" header; for a list without it, the list's length.</summary>
        public int TotalRecords { get; set; }
        /// <summary>"X-Rate-Limit-Limit".</summary>
        public int RateLimitCount { get; set; }
        /// <summary>"X-Rate-Limit-Remaining".</summary>
        public int RateLimitRemaining { get; set; }
        /// <summary>"X-Rate-Limit-Reset", Unix seconds.</summary>
        public DateTimeOffset RateLimitResetTime { get; set; }
    }
}
