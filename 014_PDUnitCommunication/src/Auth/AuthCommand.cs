/*
 * Byte-sized codes for authentication commands and their outcomes; in AuthError, Undefined is the
 * zero value and None means success.
 */
using System;

namespace PDUnit.Communication.Auth
{
    public enum AuthCommand : Byte
    {
        None,
        Register,
        ChangePassword
    }
    public enum AuthError : Byte
    {
        Undefined,
        None,
        AuthError,
        WrongPassword,
        UserNotExists,
        UserAlreadyExists,
        Forbidden
    }
}
