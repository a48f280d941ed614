// Example of the Excepciones library: throws each of its two exceptions with a message and shows
// which catch block takes it.
using System;
using Excepciones;

namespace Ejemplo
{
    static class Program
    {
        static void Main()
        {
            Lanza<ArgumentException>(new lanza_ArgumentException("argumento no valido"));
            Lanza<AccessViolationException>(new lanza_AccessViolationException("acceso no permitido"));
        }

        // The inner catch is for the system exception of the same name; the outer one for Exception.
        static void Lanza<T>(Exception excepcion) where T : Exception
        {
            try
            {
                try
                {
                    throw excepcion;
                }
                catch (T)
                {
                    Console.WriteLine("catch (" + typeof(T).Name + ") toma " + excepcion.GetType().Name);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("catch (Exception) toma " + e.GetType().Name + ": " + e.Message
                    + " (catch (" + typeof(T).Name + ") no la toma)");
            }
        }
    }
}
