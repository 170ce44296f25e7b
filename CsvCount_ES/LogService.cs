using System;
namespace CsvCount_ES
{
    /// <summary>
    /// Writes a timestamped error line to standard error.
    /// </summary>
    public static class LogService
    {
        public static void WriteError(string message, Exception ex)
        {
            Console.Error.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} ERROR {1}{2}", DateTime.Now, message, ex == null ? "" : Environment.NewLine + ex);
        }

        public static void WriteError(string message)
        {
            WriteError(message, null);
        }
    }
}
