/*
 * Adds TryDispose, which disposes a reference-type object only if it implements IDisposable and
 * swallows any exception Dispose throws. Null or non-disposable objects are left untouched.
 */
using System;

namespace JalvaRel.IO.Core
{
    public static class Extensions
    {
        /// <summary>
        /// Сбрасывает объект, без исключений
        /// </summary>
        public static void TryDispose<T>(this T obj)
            where T : class
        {
            try
            {
                IDisposable disposable = obj as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
            catch (Exception) { }
        }
    }
}
