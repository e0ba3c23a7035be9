/*
 * Integration tests that seed the charts database directly, request getbasicdata.aspx from the
 * local site and compare the URL-decoded, tab-separated body. Each test deletes its own token's
 * rows before inserting, so reruns see the same data.
 */
using System.Net;
using Npgsql;
using Xunit;

// Runs against the site that ./start serves.
public class PageTests
{
    static void Sql(string sql)
    {
        using var conn = new NpgsqlConnection("Host=127.0.0.1;Database=charts;Username=charts;Password=charts");
        conn.Open();
        new NpgsqlCommand(sql, conn).ExecuteNonQuery();
    }

    static async Task<HttpResponseMessage> Get(string query, bool signIn = true)
    {
        var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080") };
        // The client's default handler keeps cookies, so the session set by the login stub carries
        // into the data request.
        if (signIn) await client.GetStringAsync("/stubs/login.aspx");
        return await client.GetAsync("/src/getbasicdata.aspx?" + query);
    }

    static async Task<string> Body(HttpResponseMessage response) =>
        WebUtility.UrlDecode(await response.Content.ReadAsStringAsync());

    [Fact]
    public async Task DailyBars()
    {
        Sql("DELETE FROM HistoricData WHERE Token = 'D'; INSERT INTO HistoricData VALUES" +
            " ('NSE', 'D', '2026-01-06', 11, 15, 10, 14, 200), ('NSE', 'D', '2026-01-05', 10, 12, 9, 11, 100)");
        var response = await Get("exchange=NSE&token=D&period=daily");
        Assert.Equal("D.csv", response.Content.Headers.ContentDisposition?.FileName);
        // Rows inserted newest first still come back in date order.
        Assert.Equal("1/5/2026 12:00:00 AM\t10\t12\t9\t11\t100\r\n1/6/2026 12:00:00 AM\t11\t15\t10\t14\t200", await Body(response));
    }

    [Fact]
    public async Task WeeklyGroupsBarsOfOneExchange()
    {
        Sql("DELETE FROM HistoricData WHERE Token = 'W'; INSERT INTO HistoricData VALUES" +
            " ('NSE', 'W', '2026-01-07', 11, 15, 10, 14, 200), ('NSE', 'W', '2026-01-05', 10, 12, 8, 11, 100)," +
            " ('NSE', 'W', '2026-01-12', 13, 16, 13, 15, 50), ('BSE', 'W', '2026-01-05', 1, 99, 1, 1, 1)");
        // The BSE row with the same token is left out, and 5 and 7 Jan merge into one weekly bar
        // with open 10, high 15, low 8, close 14 and volume 100+200=300.
        Assert.Equal("1/5/2026 12:00:00 AM\t10\t15\t8\t14\t300\r\n1/12/2026 12:00:00 AM\t13\t16\t13\t15\t50",
            await Body(await Get("exchange=NSE&token=W&period=weekly")));
    }

    [Fact]
    public async Task IntradayTicksInTimeOrder()
    {
        Sql("DELETE FROM TickData WHERE Token = 'T'; INSERT INTO TickData VALUES" +
            " ('NSE', 'T', '2026-01-05 10:00:02', 11.5, 7), ('NSE', 'T', '2026-01-05 10:00:01', 11.25, 3)");
        Assert.Equal("1/5/2026 10:00:01 AM\t11.25\t3\r\n1/5/2026 10:00:02 AM\t11.5\t7",
            await Body(await Get("exchange=NSE&token=T&period=intraday")));
    }

    [Fact]
    public async Task FailuresAreLoggedAndAnswerEmpty()
    {
        // Points at the ErrorLog.txt the site writes, four folders above the test binaries.
        var log = Path.Combine(AppContext.BaseDirectory, "../../../../ErrorLog.txt");
        var logged = File.Exists(log) ? File.ReadAllLines(log).Length : 0;
        var response = await Get("exchange=NSE&token=D&period=hourly");
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Equal("", await Body(response));
        // Exactly one line must have been added since the count was taken, and it must name the
        // page class and Page_Load.
        Assert.Contains("\tgetBasicData\tPage_Load\t", File.ReadAllLines(log).Skip(logged).Single());
        // A request without the login stub's session must also fail with an empty body.
        response = await Get("exchange=NSE&token=D&period=daily", signIn: false);
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Equal("", await Body(response));
    }
}
