/*
 * Exception whose optional Content string is set by one constructor and left null by the
 * parameterless one.
 */
using System;

namespace MiniPOS.Services.Authentication
{
    public class ServiceAuthenticationException : Exception
    {
        public string Content { get; }

        public ServiceAuthenticationException()
        {
        }

        public ServiceAuthenticationException(string content)
        {
            this.Content = content;
        }
    }
}
