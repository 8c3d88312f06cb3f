/*
 * Raised when a response's success flag is false; the server's text goes in ServerMessage, not the
 * base Message.
 */
using System;

namespace PririTor
{
    public class NoSuccessOnServerException : Exception
    {
        public string ServerMessage { get; private set; }

        public NoSuccessOnServerException() : base() { }
        public NoSuccessOnServerException(string serverMessage) : base()
        {
            this.ServerMessage = serverMessage;
        }
    }
    
}
