/*
 * Holds the signed-in user's data, including both chart connection strings.
 */
namespace LORVETRO.TradingUI
{
    public class LoggedinUser
    {
        public UserInfo UserInfo;
    }

    public class UserInfo
    {
        public string CHARTS_HISTORIC_ConString;
        public string CHARTS_INTRADAY_ConString;
    }
}
