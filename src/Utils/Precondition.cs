/*
 * Throws ArgumentNullException for a null argument; the exception names no parameter.
 */
using System;

namespace Utils
{
    public static class Precondition
    {
        public static void CheckNotNull(object o)
        {
            if (o == null)
            {
                throw new ArgumentNullException();
            }
        }
    }
}
