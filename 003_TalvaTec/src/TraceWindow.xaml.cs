/*
 * Collects trace messages and shows them in a list view. Trace filters each message by its level
 * letter and queues it, keeping at most 100 pending entries. A 500 ms timer, started when the
 * window loads, marshals onTraceTimer onto the window's dispatcher. onTraceTimer drains the queue
 * into TraceData, caps the list at 5000 items, publishes, and auto-scrolls. A user close only
 * hides the window; Destroy sets a flag so the close really happens, and Closed then stops the
 * timer.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Input;

namespace TalvaTec
{
	public partial class TraceWindow : Window
	{
		private System.Timers.Timer			m_traceTimer;
		/// <summary>
		/// Set only by Destroy. Once set, window closing is no longer cancelled and onTraceTimer
		/// stops draining.
		/// </summary>
		private bool						m_destroyWindow;
		/// <summary>
		/// Plain copies of the TraceView* dependency properties, kept in sync by OnPropertyChanged.
		/// Trace reads these copies without touching the dependency property system, which WPF ties
		/// to the window's thread.
		/// </summary>
		private bool						m_viewTraceDebug = true;
		private bool						m_viewTraceVerbose = true;
		private bool						m_viewTraceInfo = true;
		private bool						m_viewTraceWarning = true;
		private bool						m_viewTraceError = true;
		/// <summary>
		/// Trace enqueues into this queue and onTraceTimer dequeues from it on the UI thread.
		/// </summary>
		private ConcurrentQueue<TraceData>	m_traceData = new ConcurrentQueue<TraceData>();

		/// <summary>
		/// Property TraceViewDebug
		/// </summary>
		public static readonly DependencyProperty TraceViewDebugProperty = DependencyProperty.Register("TraceViewDebug", typeof (bool), typeof (TraceWindow), new PropertyMetadata(true));

		/// <summary>
		/// Property TraceViewVerbose
		/// </summary>
		public static readonly DependencyProperty TraceViewVerboseProperty = DependencyProperty.Register("TraceViewVerbose", typeof (bool), typeof (TraceWindow), new PropertyMetadata(true));

		/// <summary>
		/// Property TraceViewInfo
		/// </summary>
		public static readonly DependencyProperty TraceViewInfoProperty = DependencyProperty.Register("TraceViewInfo", typeof (bool), typeof (TraceWindow), new PropertyMetadata(true));

		/// <summary>
		/// Property TraceViewWarning
		/// </summary>
		public static readonly DependencyProperty TraceViewWarningProperty = DependencyProperty.Register("TraceViewWarning", typeof (bool), typeof (TraceWindow), new PropertyMetadata(true));

		/// <summary>
		/// Property TraceViewError
		/// </summary>
		public static readonly DependencyProperty TraceViewErrorProperty = DependencyProperty.Register("TraceViewError", typeof (bool), typeof (TraceWindow), new PropertyMetadata(true));

		/// <summary>
		/// Initializes a new instance of the TraceWindow class.
		/// </summary>
		public TraceWindow()
		{
			// Created before InitializeComponent so the collection already exists when the XAML is
			// loaded.
			TraceData = new TriggerableObservableCollection<TraceData>();

			InitializeComponent();
		}

		/// <summary>
		/// Will be called when a Window loaded.
		/// </summary>
		protected void window_Loaded(object sender, RoutedEventArgs e)
		{
			// Elapsed is raised on a thread-pool thread, so its handler only posts work to the
			// dispatcher.
			m_traceTimer = new System.Timers.Timer(500);
			m_traceTimer.Elapsed += m_traceTimer_Elapsed;
			m_traceTimer.Enabled = true;
		}

		/// <summary>
		/// Mirrors each TraceView* property change into its bool field, which Trace uses to filter.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == TraceViewInfoProperty)
			{
				m_viewTraceInfo = (bool)e.NewValue;
			}
			else if (e.Property == TraceViewDebugProperty)
			{
				m_viewTraceDebug = (bool)e.NewValue;
			}
			else if (e.Property == TraceViewVerboseProperty)
			{
				m_viewTraceVerbose = (bool)e.NewValue;
			}
			else if (e.Property == TraceViewWarningProperty)
			{
				m_viewTraceWarning = (bool)e.NewValue;
			}
			else if (e.Property == TraceViewErrorProperty)
			{
				m_viewTraceError = (bool)e.NewValue;
			}
		}

		/// <summary>
		/// Clears only the displayed list; messages still queued will appear on the next tick.
		/// </summary>
		protected void listViewTrace_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// empty list
			TraceData.Clear();
		}

		/// <summary>
		/// Trace timer Elapsed Event. Trace data into view.
		/// </summary>
		void m_traceTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Trace data
			Dispatcher.BeginInvoke(new Action(onTraceTimer));
		}

		/// <summary>
		/// On trace timer. Trace data into view.
		/// </summary>
		void onTraceTimer()
		{
			// After Destroy no further entries are moved into the list.
			if (m_destroyWindow)
				return;

			// Any exception during draining or scrolling is swallowed, so one bad tick does not
			// stop later ticks.
			try
			{
				bool dataAdded = false;

				while (m_traceData.Count > 0)
				{
					TraceData trace;
					// A failed dequeue ends this drain; any remaining items wait for the next
					// tick.
					if (!m_traceData.TryDequeue(out trace))
						break;

					dataAdded = true;

					// Add to trace view
					TraceData.AddOne(trace);

					// Remove strings, if there are to many
					if (TraceData.Count > 5000)
					{
						// Called once for each add beyond 5000, so the list never grows past 5000
						// items.
						TraceData.RemoveOne();
					}
				}

				if (dataAdded)
				{
					// Publish runs at most once per tick, after the whole batch of
					// AddOne/RemoveOne calls.
					TraceData.Publish();

					// Auto-scrolls to the newest entry only while the list is not focused, so a
					// user reading older entries keeps their position.
					if (!listViewTrace.IsFocused)
					{
						listViewTrace.SelectedIndex = listViewTrace.Items.Count - 1;
						listViewTrace.ScrollIntoView(listViewTrace.SelectedItem);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public TriggerableObservableCollection<TraceData> TraceData { get; private set; }

		/// <summary>
		/// Will be called when a Window Closed.
		/// </summary>
		protected void window_Closed(object sender, EventArgs e)
		{
			// The timer is null if the window was never loaded.
			if (m_traceTimer != null)
			{
				m_traceTimer.Enabled = false;
				m_traceTimer.Elapsed -= m_traceTimer_Elapsed;
				m_traceTimer.Dispose();
				m_traceTimer = null;
			}
		}

		/// <summary>
		///  Will be called when a Window Closing
		/// </summary>
		protected void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Unless Destroy set the flag, closing is cancelled and the window is hidden. It can
			// be shown again, and the timer keeps running.
			e.Cancel = !m_destroyWindow;

			if (!m_destroyWindow)
			{
				// make window invisible
				Hide();
			}
		}

		public bool TraceViewDebug
		{
			get
			{
				return (bool)GetValue(TraceViewDebugProperty);
			}

			set
			{
				SetValue(TraceViewDebugProperty, value);
			}
		}

		public bool TraceViewVerbose
		{
			get
			{
				return (bool)GetValue(TraceViewVerboseProperty);
			}

			set
			{
				SetValue(TraceViewVerboseProperty, value);
			}
		}

		public bool TraceViewInfo
		{
			get
			{
				return (bool)GetValue(TraceViewInfoProperty);
			}

			set
			{
				SetValue(TraceViewInfoProperty, value);
			}
		}

		public bool TraceViewWarning
		{
			get
			{
				return (bool)GetValue(TraceViewWarningProperty);
			}

			set
			{
				SetValue(TraceViewWarningProperty, value);
			}
		}

		public bool TraceViewError
		{
			get
			{
				return (bool)GetValue(TraceViewErrorProperty);
			}

			set
			{
				SetValue(TraceViewErrorProperty, value);
			}
		}

		/// <summary>
		/// Trace a message
		/// </summary>
		public void Trace(IntPtr source, sbyte level, string systemName, string moduleName, int cycle, int opCodePointer, string message)
		{
			// level holds a letter code. Any letter other than D, V, I, W or E passes the filter
			// unchecked.
			switch ((char)level)
			{
				case 'D': if (!m_viewTraceDebug) return; break;
				case 'V': if (!m_viewTraceVerbose) return; break;
				case 'I': if (!m_viewTraceInfo) return; break;
				case 'W': if (!m_viewTraceWarning) return; break;
				case 'E': if (!m_viewTraceError) return; break;
			}

			// When 100 entries are already waiting, the new message is dropped rather than queued.
			if (m_traceData.Count < 100)
				m_traceData.Enqueue(new TraceData(level, systemName, moduleName, cycle, opCodePointer, message));
		}

		internal void Destroy()
		{
			// The flag must be set before Close, so that window_Closing lets the close proceed
			// instead of hiding the window.
			m_destroyWindow = true;
			Close();
		}
	}
}
