/*
 * Delegates that get a typed value from an object or set one by reference.
 */
namespace JalvaRel.Engine.Math
{
    public delegate void GetValueFastDelegate<T>(object obj, out T value);

    public delegate void SetValueFastDelegate<T>(object obj, ref T value);
}
