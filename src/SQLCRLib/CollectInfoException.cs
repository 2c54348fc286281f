using System;

namespace SQLCRLib
{
    /// <summary>
    /// A failure to connect to, or collect from, a SQL server; the original error is the inner
    /// exception.
    /// </summary>
    public class CollectInfoException : Exception
    {
        public CollectInfoException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
