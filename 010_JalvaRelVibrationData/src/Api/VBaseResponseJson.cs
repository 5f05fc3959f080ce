/*
 * Common shape of server replies: a numeric status, an optional error text and a role string. It
 * also provides factories for ready-made replies and the Validate check that VApiClient runs on
 * every deserialized reply.
 */
using System;
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public class VBaseResponseJson
    {
        public const int StatusOk = 200;
        public const int StatusForbidden = 403;
        public const int StatusNotFound = 404;
        public const int StatusInternalServerError = 500;

        /// <summary>
        /// Defaults to 200, so a reply body with no status field passes Validate.
        /// </summary>
        [JsonPropertyName("status")]
        public int Status { get; set; } = StatusOk;

        [JsonPropertyName("error")]
        public string Error { get; set; }

        [JsonPropertyName("role")]
        public string Role { get; set; }

        /// <summary>
        /// Each access builds a new object, so changing a returned instance never alters later
        /// ones.
        /// </summary>
        public static VBaseResponseJson Ok { get => new VBaseResponseJson() { Status = StatusOk}; }
        public static VBaseResponseJson Forbidden { get => new VBaseResponseJson() { Status = StatusForbidden } ; }
        public static VBaseResponseJson NotFound { get => new VBaseResponseJson() { Status = StatusNotFound }; }
        public static VBaseResponseJson InternalServerError(Exception exc)
        {
            return new VBaseResponseJson() { Status = StatusInternalServerError, Error = exc.Message};
        }

        public static VBaseResponseJson AuthError(string message)
        {
            return new VBaseResponseJson() { Status = StatusForbidden, Error = message };
        }

        /// <summary>
        /// Anything but 200 throws. For example, status 403 with error "denied" gives "Status: 403,
        /// error: denied", while an empty error leaves only "Status: 403".
        /// </summary>
        public void Validate()
        {
            if (Status == StatusOk) return;
            if (!string.IsNullOrEmpty(Error))
                throw new ApiClientException(Status, $"Status: {Status}, error: {Error}");
            else throw new ApiClientException(Status, $"Status: {Status}");
        }
    }
}
