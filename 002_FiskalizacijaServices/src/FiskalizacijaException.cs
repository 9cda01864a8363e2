using System;

namespace Fiskalizacija
{
    /// <summary>
    /// Code holds the local error code ("-201", "-301") or the fault code of the tax service.
    /// </summary>
    public class FiskalizacijaException : Exception
    {
        public string Code { get; }

        public FiskalizacijaException(string message) : base(message) { }
        public FiskalizacijaException(string message, string code) : base(message) { Code = code; }
        public FiskalizacijaException(string message, Exception inner) : base(message, inner) { }
        public FiskalizacijaException(string message, Exception inner, string code) : base(message, inner) { Code = code; }
    }

    public class FiskalizacijaValidtionException : FiskalizacijaException
    {
        public FiskalizacijaValidtionException(string message) : base(message) { }
    }
}
