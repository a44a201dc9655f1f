/*
 * Shared logging values: event ids 1 to 6 passed to WriteEvent, and the 12-hour AM/PM timestamp
 * format used in each formatted log line.
 */
namespace IXVEVO.Displays.Log
{
    /// <summary>
    /// Constants
    /// </summary>
    internal class Constants
    {
        internal const int Zero = 0;
        internal const int One = 1;
        internal const int Two = 2;
        internal const int Three = 3;
        internal const int Four = 4;
        internal const int Five = 5;
        internal const int Six = 6;

        internal const string DateFormat = "MM/dd/yyyy hh:mm:ss.fff tt";
    }
}
