/*
 * Disassembles the memory of one of the shared systems, from a typed hex address up to $FFFF, and
 * writes a listing file when DisassemblyPath is set. Debug shows each debugger state change. For
 * the system on show, it also scrolls the list to the disassembly line MainWindow selected.
 * Closing only hides the window; Destroy sets m_destroyWindow, so that Close really closes it.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace TalvaTec
{
	public partial class DisassemblerWindow : Window
	{
		/// <summary>
		/// Stays false until Destroy, and window_Closing cancels every close while it is false.
		/// </summary>
		private bool m_destroyWindow;

		/// <summary>
		/// Property EmulationSystem: the system shown
		/// </summary>
		public static readonly DependencyProperty EmulationSystemProperty = DependencyProperty.Register("EmulationSystem", typeof(SystemData), typeof(DisassemblerWindow), new PropertyMetadata(null));

		public DisassemblerWindow(ObservableCollection<SystemData> systems)
		{
			Systems = systems;

			InitializeComponent();
		}

		public ObservableCollection<SystemData> Systems { get; private set; }

		/// <summary>
		/// Folder the disassembly listings are written to
		/// </summary>
		public string DisassemblyPath { get; set; }

		public SystemData EmulationSystem
		{
			get
			{
				return (SystemData)GetValue(EmulationSystemProperty);
			}

			set
			{
				SetValue(EmulationSystemProperty, value);
			}
		}

		/// <summary>
		/// A debugger state change of a system; MainWindow has selected the break address in its disassembly
		/// </summary>
		public void Debug(SystemData system, YACERuntime.ICallback.DebugState debuggerState, int address, int rasterline, int rasterCycle, string reason, string message)
		{
			textBlockState.Text = string.Format("{0} {1} ${2:X4} line {3} cycle {4} {5} {6}", system.Name, debuggerState, address, rasterline, rasterCycle, reason, message);

			// Only scrolls when the event belongs to the system on show and a line is selected.
			if (system == EmulationSystem && system.SelectedDisassembly != null)
			{
				listViewDisassembly.ScrollIntoView(system.SelectedDisassembly);
			}
		}

		protected void buttonDisassemble_Click(object sender, RoutedEventArgs e)
		{
			int address;

			if (EmulationSystem == null)
			{
				MessageBox.Show(this, Properties.Resources.NoSystemSelected, Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}

			// Accepts "$C000" or "c000" after trimming blanks and a leading $. Text that does not
			// parse as hex, or a value outside 0 to $FFFF, is rejected with a message.
			if (!int.TryParse(textBoxAddress.Text.Trim().TrimStart('$'), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out address) || address < 0 || address > 0xFFFF)
			{
				MessageBox.Show(this, Properties.Resources.InvalidAdrValue, Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}

			// A system named N is written to "disassembly-N.txt" under the folder; with no folder,
			// null is passed as the file.
			string file = string.IsNullOrEmpty(DisassemblyPath) ? null : Path.Combine(DisassemblyPath, "disassembly-" + EmulationSystem.Name + ".txt");

			// The CPU's registers are read and set on the system before the disassembly runs.
			EmulationSystem.SetCurrentRegisters(EmulationSystem.System.getRegistersCPU());
			EmulationSystem.Disassemble(address, 0xFFFF, file);
		}

		protected void listViewDisassembly_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (listViewDisassembly.SelectedItem != null)
			{
				listViewDisassembly.ScrollIntoView(listViewDisassembly.SelectedItem);
			}
		}

		/// <summary>
		///  Will be called when a Window Closing
		/// </summary>
		protected void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// While m_destroyWindow is false, the close is cancelled and the window is hidden, so
			// it can be shown again.
			e.Cancel = !m_destroyWindow;

			if (!m_destroyWindow)
			{
				// make window invisible
				Hide();
			}
		}

		internal void Destroy()
		{
			// Set before Close so that window_Closing lets this close through.
			m_destroyWindow = true;
			Close();
		}
	}
}
