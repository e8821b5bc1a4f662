using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TalvaTec.Controls;

namespace TalvaTec
{
	/// <summary>
	/// The C64 keyboard as KeyboardButtonControl keys; each key's OnButton goes to the handler given (MainWindow.key_OnButton)
	/// </summary>
	public partial class KeyboardWindow : Window
	{
		private EventHandler<KeyboardButtonEvent> m_onButton;

		public KeyboardWindow(EventHandler<KeyboardButtonEvent> onButton)
		{
			m_onButton = onButton;
			InitializeComponent();
			// the keys show their Text1/Text2 labels only when their DataContext is a list of char images (none here)
			DataContext = new ImageSource[0];
			ForEachKey(keys, key => key.OnButton += m_onButton);
		}

		/// <summary>
		/// Walks nested panels depth first. Keys inside containers that are not Panels are not
		/// reached.
		/// </summary>
		private static void ForEachKey(Panel panel, Action<KeyboardButtonControl> action)
		{
			foreach (UIElement child in panel.Children)
			{
				if (child is KeyboardButtonControl) action((KeyboardButtonControl)child);
				else if (child is Panel) ForEachKey((Panel)child, action);
			}
		}

		// keys left down (SHIFT, C= and CTRL toggle) are released with the window
		private void window_Closed(object sender, EventArgs e)
		{
			ForEachKey(keys, key =>
			{
				if (key.IsButtonDown)
				{
					key.IsButtonDown = false;
					// The key code text after its first two characters is parsed as hex; for
					// example, a trailing "3F" gives 63.
					m_onButton(key, new KeyboardButtonEvent(false, UInt32.Parse(key.KeyCode.Substring(2), System.Globalization.NumberStyles.HexNumber)));
				}
				// Unhooked here so that keys of a closed window no longer call the handler.
				key.OnButton -= m_onButton;
			});
		}
	}
}
