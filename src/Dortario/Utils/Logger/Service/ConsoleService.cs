/*
 * Writes log entries to the Unity console, dropping any whose level is below the minimum given at
 * construction and choosing Debug.Log, LogWarning or LogError by level. Verbose entries also print
 * the current stack trace.
 */
using System;
using UnityEngine;

namespace Dortario.Utils.Logger.Service {
	public class ConsoleService : ILogService {
		private readonly LogLevel minLevel;

		public ConsoleService(LogLevel level = LogLevel.Info) {
			minLevel = level;
		}

		public void AddLog(LogLevel level, object message, object data = null) {
			// The filter compares enum values, so what it drops depends on the numeric order
			// declared in LogLevel.
			if (level < minLevel) {
				return;
			}

			switch (level) {
				case LogLevel.Verbose:
					Debug.Log(Format(message, data));
					Debug.Log(Environment.StackTrace);
					break;
				case LogLevel.Debug:
				case LogLevel.Info:
					Debug.Log(Format(message, data));
					break;
				case LogLevel.Error:
				case LogLevel.Critical:
					Debug.LogError(Format(message, data));
					break;
				case LogLevel.Warning:
					Debug.LogWarning(Format(message, data));
					break;
			}
		}

		private string Format(object message, object data = null) {
			if (data == null) {
				return LogObject(message);
			}

			// A message with data becomes two lines: the message text, then the data text.
			return string.Format("{0}\n{1}", LogObject(message), LogObject(data));
		}

		private string LogObject(object data) {
			var exception = data as Exception;
			// An exception with a stack trace is written as the exception text followed by its
			// trace.
			if (exception != null && !string.IsNullOrEmpty(exception.StackTrace)) {
				return string.Format("{0} : {1}", exception, exception.StackTrace);
			}

			return data.ToString();
		}
	}
}
