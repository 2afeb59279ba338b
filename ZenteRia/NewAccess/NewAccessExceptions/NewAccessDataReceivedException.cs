/*
 * An Exception subclass whose only constructor passes a message string to the base Exception.
 */
using System;

namespace ZenteRia.NewAccess.NewAccessExceptions
{
    public class NewAccessDataReceivedException : Exception
    {
        public NewAccessDataReceivedException(String msg)
            : base(msg)
        {

        }
    }
}
