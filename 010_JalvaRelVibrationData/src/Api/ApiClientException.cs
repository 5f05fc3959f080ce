/*
 * Exception that carries the status of a reply body whose status is not 200;
 * VBaseResponseJson.Validate throws it.
 */
using System;
using static JalvaRel.Vibration.Data.Api.VNodeJson;

namespace JalvaRel.Vibration.Data.Api
{
    public class ApiClientException : Exception
    {
        public ApiClientException(int status, string message) : base(message) {
            Status = status;
        }

        public int Status { get; }
    }
}
