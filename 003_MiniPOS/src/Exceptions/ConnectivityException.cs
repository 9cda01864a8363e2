/*
 * Exception with no message or extra data, so it reports a connectivity failure through its type
 * alone.
 */
using System;

namespace MiniPOS.Exceptions
{
    public class ConnectivityException : Exception
    {
        public ConnectivityException()
        {
        }
    }
   
}
