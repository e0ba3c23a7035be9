/*
 * Reads price data from PostgreSQL into DataSets, either as historic rows rolled up into one
 * open-high-low-close-volume bar per calendar period, or as raw ticks in time order. Both public
 * methods pass their SQL to Fill, which binds exchange, token and period as parameters and runs
 * the query through a new adapter.
 */
using System.Data;
using Npgsql;

namespace LORVETRO.TradingBL
{
    public class Charts
    {
        /// <summary>
        /// Indexed by the parsed frequency string, so "0" gives day and "1" gives week; text that
        /// is not a number, or an index outside 0 to 4, throws.
        /// </summary>
        private static readonly string[] PERIODS = { "day", "week", "month", "quarter", "year" };
        private readonly string sConString;

        public Charts(string sConString)
        {
            this.sConString = sConString;
        }

        public DataSet GetHistoricData(string sMarketSegmentId, string sToken, string sFrequency, int nRows, string sFrom)
        {
            // For example, NSE rows for 5 Jan (10,12,8,11,100) and 7 Jan (11,15,10,14,200) fall in
            // one week, giving open 10, high 15, low 8, close 14 and volume 300.
            return Fill("SELECT date_trunc(@period, BarDate::timestamp)::date, (array_agg(Open ORDER BY BarDate))[1], max(High)," +
                " min(Low), (array_agg(Close ORDER BY BarDate DESC))[1], sum(Volume) FROM HistoricData" +
                " WHERE MarketSegmentId = @exchange AND Token = @token GROUP BY 1 ORDER BY 1",
                sMarketSegmentId, sToken, PERIODS[int.Parse(sFrequency)]);
        }

        public DataSet GetTickData(string sMarketSegmentId, string sToken, string sFrom, int nRows)
        {
            return Fill("SELECT TickTime, Price, Volume FROM TickData WHERE MarketSegmentId = @exchange AND Token = @token" +
                " ORDER BY TickTime", sMarketSegmentId, sToken, "");
        }

        private DataSet Fill(string sQuery, string sMarketSegmentId, string sToken, string sPeriod)
        {
            DataSet oDS = new DataSet();
            using (NpgsqlDataAdapter oDA = new NpgsqlDataAdapter(sQuery, sConString))
            {
                oDA.SelectCommand.Parameters.AddWithValue("exchange", sMarketSegmentId);
                oDA.SelectCommand.Parameters.AddWithValue("token", sToken);
                oDA.SelectCommand.Parameters.AddWithValue("period", sPeriod);
                oDA.Fill(oDS);
            }
            return oDS;
        }
    }
}
