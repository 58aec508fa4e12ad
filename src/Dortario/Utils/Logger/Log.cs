using System.Collections.Generic;
using Dortario.Utils.Logger.Service;

namespace Dortario.Utils.Logger {
	/// <summary>
	/// Hands each message to every log service; a ConsoleService by default.
	/// </summary>
	public static class Log {
		private static readonly List<ILogService> Services = new List<ILogService> {new ConsoleService()};

		public static void Error(object message, object data = null) {
			foreach (var service in Services) {
				service.AddLog(LogLevel.Error, message, data);
			}
		}
	}
}
