using System.Threading.Tasks;
using PDUnit.Communication.Auth;
using PDUnit.Communication.Data;
using Xamarin.Forms;

namespace PDUnit
{
    public static class AuthErrorExtensions
    {
        /// <summary>
        /// Shows why the file server refused the login: a wrong password or an unknown user give
        /// the translated "wrong user name or password", any other refusal its error name.
        /// </summary>
        public static async Task OutAuthErrorAsync(this Page page, AuthException exc)
        {
            var text = exc.Error == AuthError.WrongPassword || exc.Error == AuthError.UserNotExists
                ? Translate.Get("WrongUserNameOrPassword")
                : exc.Error.ToString();
            await page.DisplayAlert(Translate.Get("Error"), text, Translate.Get("Ok"));
        }
    }
}
