<%-- Stand-in for the trading system's sign-in service: signs this session in with Web.config's chart connection strings. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        var oConStrings = System.Configuration.ConfigurationManager.ConnectionStrings;
        Session[LORVETRO.SessionManager.LOGGEDIN_USER_KEY] = new LORVETRO.TradingUI.LoggedinUser { UserInfo = new LORVETRO.TradingUI.UserInfo {
            CHARTS_HISTORIC_ConString = oConStrings["CHARTS_HISTORIC"].ConnectionString,
            CHARTS_INTRADAY_ConString = oConStrings["CHARTS_INTRADAY"].ConnectionString } };
        Response.Write("signed in");
    }
</script>
