using System.IO;
using System.Text;

/// <summary>
/// The game's logger: Format makes the tagged line passed to Debug.Log; when logEnabled, Initialize
/// also appends everything logged from then on to logFile.
/// </summary>
public static class Console {

	public static string logFile;
	public static bool logEnabled;

	public static void Initialize() {
		if(logEnabled && !string.IsNullOrEmpty(logFile)) {
			System.Console.SetOut(new LogWriter(System.Console.Out, new StreamWriter(logFile, true) { AutoFlush = true }));
		}
	}

	/// <summary>
	/// Example: (Gui, "Show Dialog: {0}", dialog) gives "[Gui] Show Dialog: ...". The text is only
	/// formatted when arguments are given, so plain messages may hold braces.
	/// </summary>
	public static string Format(ConsoleMessageType type, string format, params object[] args) {
		return "[" + type + "] " + (args.Length > 0 ? string.Format(format, args) : format);
	}

	/// <summary>
	/// Writes to the standard output and the log file.
	/// </summary>
	private class LogWriter : TextWriter {
		private TextWriter output;
		private TextWriter file;

		public LogWriter(TextWriter output, TextWriter file) {
			this.output = output;
			this.file = file;
		}

		public override Encoding Encoding {
			get { return output.Encoding; }
		}

		public override void Write(char value) {
			output.Write(value);
			file.Write(value);
		}

		public override void Write(string value) {
			output.Write(value);
			file.Write(value);
		}
	}
}
