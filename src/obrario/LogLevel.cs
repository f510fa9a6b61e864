/*
 * Log verbosity levels ordered from kLogLevelNone (0) up to kLogLevelAll (6).
 */
namespace obrario
{
	public enum LogLevel
	{
		kLogLevelNone,
		kLogLevelFatal,
		kLogLevelError,
		kLogLevelWarn,
		kLogLevelInfo,
		kLogLevelDebug,
		kLogLevelAll
	}
}
