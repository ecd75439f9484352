/*
 * Wraps an API response so handlers can read the record total, the payload and the rate-limit
 * figures without handling the response type. Each property reads the wrapped response on every
 * access. The non-generic form carries an IExtractsBase payload, and the generic form carries a
 * list of T.
 */
using System;
using System.Collections.Generic;
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;

namespace Veldalin.Ditto.ToolHandlers.Base
{
    public class ResultPage
    {
        private readonly IVeldalinResponse<IExtractsBase> _result;

        public ResultPage(IVeldalinResponse<IExtractsBase> result)
        {
            _result = result;
        }

        public int TotalRecords => _result.TotalRecords;

        public IExtractsBase Data => _result.ResponseObject;

        /// <summary>
        /// The rate-limit values are passed through exactly as the response reported them.
        /// </summary>
        public int RateLimitCount => _result.RateLimitCount;
        public int RateLimitRemaining => _result.RateLimitRemaining;
        public DateTimeOffset RateLimitResetTime => _result.RateLimitResetTime;
    }

    public class ResultPage<T> where T : class
    {
        private readonly IVeldalinResponse<IList<T>> _result;

        public ResultPage(IVeldalinResponse<IList<T>> result)
        {
            _result = result;
        }

        public int TotalRecords => _result.TotalRecords;

        public IList<T> Data => _result.ResponseObject;

        public int RateLimitCount => _result.RateLimitCount;
        public int RateLimitRemaining => _result.RateLimitRemaining;
        public DateTimeOffset RateLimitResetTime => _result.RateLimitResetTime;
    }
}
