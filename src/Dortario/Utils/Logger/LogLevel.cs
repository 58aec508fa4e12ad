namespace Dortario.Utils.Logger {
	/// <summary>
	/// Ordered from the least to the most severe; services drop levels below their minimum.
	/// </summary>
	public enum LogLevel {
		Verbose,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}
}
