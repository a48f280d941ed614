/*
 * Checks that each Excepciones exception, once thrown, passes a catch for its system namesake and
 * reaches catch (Exception) with its message and inner exception kept.
 */
using System;
using Excepciones;
using Xunit;

public class ExcepcionesTests
{
    /// <summary>
    /// Returns null if the TNot catch takes the exception, otherwise the exception itself; a null
    /// result makes the next Message read throw, failing the test.
    /// </summary>
    static Exception CaughtAsException<TNot>(Exception thrown) where TNot : Exception
    {
        try
        {
            try
            {
                throw thrown;
            }
            catch (TNot)
            {
                return null;
            }
        }
        catch (Exception e)
        {
            return e;
        }
    }

    [Fact]
    public void EachExceptionPassesItsSystemNamesakeAndReachesCatchException()
    {
        Exception inner = new InvalidOperationException();
        Exception e = CaughtAsException<ArgumentException>(new lanza_ArgumentException("argumento", inner));
        Assert.Equal("argumento", e.Message);
        Assert.Same(inner, e.InnerException);
        e = CaughtAsException<AccessViolationException>(new lanza_AccessViolationException("acceso", inner));
        Assert.Equal("acceso", e.Message);
        Assert.Same(inner, e.InnerException);
    }
}
