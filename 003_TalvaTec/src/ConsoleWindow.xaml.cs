/*
 * Compiles and runs a typed C# line as a script through ScriptInterface. The text becomes the body
 * of Script.onScript in s_scriptTemplate and is loaded with the clock, the computer, both drives
 * and the app callback. It is then fired once and unloaded. Execute first tries the text as an
 * expression whose value is returned, then as a statement followed by return "OK". The Run button
 * and the Enter key send the text, and the output box gets the prompt line and the result.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace TalvaTec
{
	/// <summary>
	/// Runs a typed C# statement as a script against App, Global, C64, Drive8 and Drive9
	/// </summary>
	public partial class ConsoleWindow : Window
	{
		/// <summary>
		/// The doubled braces are literal braces for string.Format; {0} takes the method body.
		/// </summary>
		private static string s_scriptTemplate = "using System;\r\nusing YACEAutomation;\r\n\r\npublic class Script : ScriptBase\r\n{{\r\n    public override object onScript()\r\n    {{\r\n        {0}\r\n    }}\r\n}}";

		private ScriptInterface m_scriptInterface = new ScriptInterface();
		private YACERuntime.Clock m_clock;
		private YACERuntime.Computer m_computer;
		private YACERuntime.DiscDrive m_drive8;
		private YACERuntime.DiscDrive m_drive9;
		private YACEAutomation.ISystemAppCallback m_systemAppCallback;
		private string m_lastError;

		public ConsoleWindow(YACERuntime.Clock clock, YACERuntime.Computer computer, YACERuntime.DiscDrive drive8, YACERuntime.DiscDrive drive9, YACEAutomation.ISystemAppCallback systemAppCallback)
		{
			m_clock = clock;
			m_computer = computer;
			m_drive8 = drive8;
			m_drive9 = drive9;
			m_systemAppCallback = systemAppCallback;
			// An error reported while a script runs is kept here for run to return in place of the
			// result.
			m_scriptInterface.AutomationError += delegate(string errorMessage) { m_lastError = errorMessage; };

			InitializeComponent();
		}

		/// <summary>
		/// Runs the statement: an expression returns its value, any other statement "OK"; compile errors are returned as text
		/// </summary>
		public string Execute(string statement)
		{
			statement = statement.Trim();
			string expression = statement.TrimEnd(';');

			// "C64.PC" compiles as "return C64.PC;". Text that is not an expression, such as "int
			// i = 1;", fails this load and falls through to the statement form.
			if (!string.IsNullOrEmpty(expression) && load("return " + expression + ";"))
			{
				return run();
			}

			// A semicolon is added unless the text already ends a statement or a block.
			if (!statement.EndsWith(";") && !statement.EndsWith("}"))
			{
				statement += ";";
			}

			if (load(statement + "\r\n        return \"OK\";"))
			{
				return run();
			}

			// Only the errors of the second, statement-form load are returned.
			return m_scriptInterface.getErrors();
		}

		private bool load(string body)
		{
			return m_scriptInterface.load(YACEAutomation.CodeProvider.ScriptLanguage.CSharp, string.Format(s_scriptTemplate, body), m_clock, m_computer, m_drive8, m_drive9, m_systemAppCallback);
		}

		private string run()
		{
			// Cleared before firing so an error left by an earlier script is not reported again.
			m_lastError = null;
			object result = m_scriptInterface.fireScript();
			// Each script is unloaded right after it runs, so every Execute loads its own.
			m_scriptInterface.unload();

			if (m_lastError != null)
			{
				return "Error: " + m_lastError;
			}
			return result == null ? "null" : result.ToString();
		}

		protected void buttonRun_Click(object sender, RoutedEventArgs e)
		{
			string statement = textBoxCommand.Text;

			if (string.IsNullOrWhiteSpace(statement)) return;

			textBoxOutput.AppendText("> " + statement + Environment.NewLine + Execute(statement).TrimEnd() + Environment.NewLine);
			textBoxOutput.ScrollToEnd();
			textBoxCommand.Clear();
		}

		protected void textBoxCommand_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				buttonRun_Click(sender, e);
			}
		}

		protected void window_Closed(object sender, EventArgs e)
		{
			// Disposes the script interface when the window closes.
			m_scriptInterface.Dispose();
		}
	}
}
