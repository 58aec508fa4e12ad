/*
 * Takes one log entry: level, message and optional extra data.
 */
namespace Dortario.Utils.Logger {
	public interface ILogService {
		void AddLog(LogLevel level, object message, object data = null);
	}
}
