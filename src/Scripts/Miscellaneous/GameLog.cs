/*
 * Holds one global choice of log format, report by default.
 */
namespace tactical.gamelog
{
    public static class GameLog
    {
        public enum LogType
        {
            LOG_REPORT,
            LOG_CSV
        }

        public static LogType GameLogType = LogType.LOG_REPORT;
    }
}
