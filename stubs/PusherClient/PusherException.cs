// Stand-in for the PusherClient package's errors (package not served here).
using System;

namespace PusherClient
{
    public enum ErrorCodes
    {
        Unknown = 0,
        ChannelAuthorizationFailure = 5000,
        ChannelUnauthorized = 5001,
    }

    public class PusherException : Exception
    {
        public PusherException(string message, ErrorCodes code)
            : base(message)
        {
            PusherCode = code;
        }

        public ErrorCodes PusherCode { get; }
    }

    public class ChannelUnauthorizedException : PusherException
    {
        public ChannelUnauthorizedException(string channelName, string socketId, string message)
            : base($"Channel {channelName} (socket {socketId}) is unauthorized: {message}", ErrorCodes.ChannelUnauthorized)
        {
        }
    }

    public class ChannelAuthorizationFailureException : PusherException
    {
        public ChannelAuthorizationFailureException(string channelName, string socketId, string message)
            : base($"Authorizing channel {channelName} (socket {socketId}) failed: {message}", ErrorCodes.ChannelAuthorizationFailure)
        {
        }
    }
}
