/*
 * Gives pages a shared base class and reads the signed-in user from session.
 */
using System.Web;
using LORVETRO.TradingUI;

namespace LORVETRO
{
    public class BasePageUI : System.Web.UI.Page
    {
    }

    public static class SessionManager
    {
        public const string LOGGEDIN_USER_KEY = "LoggedinUser";

        public static LoggedinUser GetLoggedinUser
        {
            // Null when nothing is stored under the key.
            get { return (LoggedinUser)HttpContext.Current.Session[LOGGEDIN_USER_KEY]; }
        }
    }
}
