/*
 * Serves chart data as a downloadable file whose query string gives "exchange", "token" and
 * "period". Page_Load turns the period into a frequency code with GetFrequency, then fetches
 * historic or tick data through Charts, using a connection string held for the logged-in user. The
 * first table of the result is written as tab-separated rows, URL-encoded, as an attachment named
 * after the token. GetValueFromQueryString supplies empty strings for absent keys, so the trimming
 * and parsing never meet null.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using LORVETRO;
using LORVETRO.TradingBL;
using LORVETRO.GenericBL;
using LORVETRO.TradingUI;

public partial class getBasicData : LORVETRO.BasePageUI
{
    /// <summary>
    /// These fields are reset on each request by Page_Load before any use.
    /// </summary>
    private string sMarketSegmentId = null;
    private string sToken = null;
    Int32 nFrequency;    

    protected void Page_Load(object sender, EventArgs e)
    {
        DataTable oDTChart = null;

        try
        {
            sMarketSegmentId = GetValueFromQueryString("exchange").Trim();
            sToken = GetValueFromQueryString("token").Trim();
            nFrequency = GetFrequency(GetValueFromQueryString("period"));

            
            // Only "intraday" gives -1. Any other value, including an unknown or absent period
            // (-2), takes the historic branch. For example, "Weekly" is passed as "1", and a
            // missing period is passed as "-2".
            if (nFrequency != -1)
            {
                Charts oCharts = new Charts(LORVETRO.SessionManager.GetLoggedinUser.UserInfo.CHARTS_HISTORIC_ConString);
                
                oDTChart = oCharts.GetHistoricData(sMarketSegmentId, sToken, nFrequency.ToString(), -1, "0").Tables[0];
            }
            else
            {
                Charts oCharts = new Charts(LORVETRO.SessionManager.GetLoggedinUser.UserInfo.CHARTS_INTRADAY_ConString);
                
                oDTChart = oCharts.GetTickData(sMarketSegmentId, sToken, "0", 0).Tables[0];
            }

            string result;

            StringBuilder sbHead = new StringBuilder();
            StringBuilder sbBody = new StringBuilder();

            // The guard means each row adds at least one tab, so removing one character always
            // removes a tab.
            if (oDTChart.Columns.Count > 0)
            {
                foreach (DataRow oDR in oDTChart.Rows)
                {
                    foreach (DataColumn oDC in oDTChart.Columns)
                    {
                        sbBody.Append(oDR[oDC].ToString() + "\t");
                    }
                    sbBody.Remove(sbBody.Length - 1, 1);
                    sbBody.Append("\r\n");
                }

                // This strips the final "\r\n". A single row holding one empty value leaves
                // exactly "\r\n" (length 2), which is kept.
                if (sbBody.Length > 2)
                {
                    sbBody.Remove(sbBody.Length - 2, 2);
                }
            }

            result = sbHead.ToString() + sbBody.ToString();
            
            
            Response.ContentType = "application/x-msexcel";
            Response.Charset = "utf-8";
            Response.AddHeader("Content-Disposition", "Attachment; filename=" + sToken + ".csv");
            // Encoding turns tabs into "%09", line breaks into "%0d%0a" and spaces into "+". The
            // client receives encoded text rather than raw tab-separated values.
            result = System.Web.HttpUtility.UrlEncode(result);
            Response.Write(result);
        }
        catch (Exception Ex)
        {
            // Any failure is logged and answered with an error status and no file.
            ErrorLog.WriteLog("getBasicData", "Page_Load", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            // The status is set after any partial output, and no body is written here.
            Response.StatusCode = 500;
        }
    }

    /// <summary>
    /// This returns an empty string when the key is absent, never null.
    /// </summary>
    private string GetValueFromQueryString(string key)
    {
        string retVal = string.Empty;
        if (Request.QueryString[key] != null)
        {
            retVal = Request.QueryString[key];
        }

        return retVal;
    }

    private int GetFrequency(string strFrequency)
    {
        int retVal = -2;

        // Matching ignores case and surrounding spaces, so " DAILY " gives 0. Unmatched text keeps
        // -2.
        switch (strFrequency.ToLower().Trim())
        {
            case "daily":
                retVal = 0;
                break;
            case "weekly":
                retVal = 1;
                break;
            case "monthly":
                retVal = 2;
                break;
            case "quarterly":
                retVal = 3;
                break;
            case "yearly":
                retVal = 4;
                break;
            case "intraday":
                retVal = -1;
                break;
        }

        return retVal;
    }

    private DataSet GetData(string Query)
    {
        DataSet oDS = new DataSet();
        //Create a connection
        string ConnStr = "Data Source=db-host.example;User ID=<user>;Password=<password>;" +
            "Initial Catalog=ODINFEED;";
        // The using block below disposes the connection after the fill, even if the query throws.
        SqlConnection Conn = new SqlConnection(ConnStr);
        //Create a command
        SqlCommand Cmd = new SqlCommand(Query);
        //Associate command with the connection
        Cmd.Connection = Conn;
        //Create a data adapter and pass command as new parameter
        SqlDataAdapter DataAdapt = new SqlDataAdapter(Cmd);
        //Use with statement to open and close connection
        using (Conn)
        {
            Conn.Open();
            //Run the query
            Cmd.ExecuteNonQuery();
            //Fill up the dataset
            DataAdapt.Fill(oDS);
        }

        return oDS;
    }
}
