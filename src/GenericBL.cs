/*
 * Appends one tab-separated line per exception to ErrorLog.txt in the application root folder,
 * holding a sortable timestamp, class, method and message, plus the stack trace when the caller
 * asks for it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;

namespace LORVETRO.GenericBL
{
    public static class GenericConfigManager
    {
        public static bool EXCEPTION_STACKTRACE_STATUS
        {
            // Throws when the key is absent or its value is not true or false.
            get { return bool.Parse(ConfigurationManager.AppSettings["EXCEPTION_STACKTRACE_STATUS"]); }
        }
    }

    public static class ErrorLog
    {
        public static void WriteLog(string sClass, string sMethod, bool bStackTrace, Exception oEx)
        {
            string sLine = DateTime.Now.ToString("s") + "\t" + sClass + "\t" + sMethod + "\t" + oEx.Message;
            if (bStackTrace)
            {
                sLine += "\t" + oEx.StackTrace.Replace(Environment.NewLine, " ");
            }
            File.AppendAllText(Path.Combine(HttpRuntime.AppDomainAppPath, "ErrorLog.txt"), sLine + Environment.NewLine);
        }
    }
}
