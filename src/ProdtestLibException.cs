/*
 * Exception that carries an extra error description beside its message.
 */
using System;

namespace ProdTestLibNet;

public class ProdtestLibException : Exception
{
    public string ErrorDescription { get; }
    public ProdtestLibException(string message, string errorDescription = "")
        : base(message)
    {
        // Empty when the caller omits it.
        this.ErrorDescription = errorDescription;
    }
}
