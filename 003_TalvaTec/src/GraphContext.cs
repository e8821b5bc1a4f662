/*
 * Draws one cell of a grid that shows per-cell screen-buffer state. The element owns a single
 * DrawingCell child, exposes it through GetVisualChild and VisualChildrenCount, and repaints only
 * when Render() is called. Render() goes through DrawingCell.Render, which opens a context and
 * calls back into Render(DrawingContext). Setting State rebuilds the CPU label, while the boolean
 * flags are only stored and take effect on the next Render. A render paints a background, optional
 * overlays and top bars, a row of colour swatches, a row of status labels for the set bits in
 * State.States, hex data words, and the CPU text near the bottom edge.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using YACERuntime;

namespace TalvaTec
{
	public class GraphContext : FrameworkElement
	{
		/// <summary>
		/// Starts at (2, 2). OnRenderSizeChanged moves it to 12 units above the bottom edge.
		/// </summary>
		private Point m_cpuTextPosition = new Point(2, 2);
		/// <summary>
		/// An alpha of 96 out of 255 gives a semi-transparent red, so the background still shows
		/// through the Marked overlay.
		/// </summary>
		private SolidColorBrush m_markBrush = new SolidColorBrush(Color.FromArgb(96, 196, 0, 0));
		private Pen m_borderPen = new Pen(Brushes.LightGray, 1);
		private Pen m_borderPenCurrent = new Pen(Brushes.Red, 2);
		/// <summary>
		/// Shared palette. Each value in State.Colors is used directly as an index into it, so
		/// every value must be a valid index.
		/// </summary>
		private List<SolidColorBrush> m_colors;
		private DrawingCell m_drawingCell;

		public GraphContext(int row, int col, Brush backColor, List<SolidColorBrush> colors)
		{
			m_row = row;
			m_col = col;
			m_backColor = backColor;
			m_colors = colors;

			// Freeze colors to make render faster
			m_markBrush.Freeze();
			m_borderPen.Freeze();
			m_borderPenCurrent.Freeze();

			// Create drawing cell
			m_drawingCell = new DrawingCell(this);

			// Add only the visual  
			AddVisualChild(m_drawingCell);
			// Leaves edge rendering at the default mode rather than forcing aliased edges.
			RenderOptions.SetEdgeMode(this, EdgeMode.Unspecified);
		}

		/// <summary>
		/// Index 0 is the only child. This must agree with VisualChildrenCount returning 1, because
		/// WPF walks the visual tree using both.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			if (index == 0)
				return m_drawingCell;

			return null;
		}

		protected override int VisualChildrenCount
		{
			get { return 1; }
		}

		public int Row { get { return m_row; } }
		public int Column { get { return m_col; } }

		/// <summary>
		/// Render assumes State has been assigned, since it reads State.Data, State.Colors and
		/// State.States.
		/// </summary>
		public ScreenBufferState State
		{
			get { return m_screenBufferState; }
			set
			{
				m_screenBufferState = value;

				// The CPU label is built once per assignment, in 10-point black Arial, so each
				// Render can reuse it instead of rebuilding it.
				m_formatedCPUText = new FormattedText (
					m_screenBufferState.CPU,
					CultureInfo.CurrentCulture,
					FlowDirection.LeftToRight,
					s_typefaceCPU,
					10,
					Brushes.Black);
			}
		}

		/// <summary>
		/// These flags, like the two Mark*Condition setters below, only store a value. Nothing is
		/// redrawn until Render() is called.
		/// </summary>
		public bool Selected
		{
			get { return m_selected; }
			set { m_selected = value; }
		}
		public bool Highlighted
		{
			get { return m_highlighted; }
			set { m_highlighted = value; }
		}
		public bool Marked
		{
			get { return m_marked; }
			set { m_marked = value; }
		}
		public bool MarkCurrent
		{
			get { return m_current; }
			set { m_current = value; }
		}
		public bool MarkBadlineCondition
		{
			get { return m_markBadlineCondition; }
			set
			{
				if (m_markBadlineCondition != value)
				{
					m_markBadlineCondition = value;
				}
			}
		}
		public bool MarkReadyCondition
		{
			get { return m_markReady; }
			set
			{
				if (m_markReady != value)
				{
					m_markReady = value;
				}
			}
		}

		/// <summary>
		/// Labels built once in the static constructor and shared by every cell. Labels not cached
		/// here are allocated anew on each Render.
		/// </summary>
		private static FormattedText textMPlus;
		private static FormattedText textGDollar;
		private static FormattedText textCDollar;
		private static FormattedText textIDollar;
		private static FormattedText textVPlus;
		private static FormattedText textVMinus;
		private static FormattedText textHPlus;
		private static FormattedText textHMinus;
		private static FormattedText textBPlus;
		private static FormattedText textBMinus;
		private static Typeface s_typefaceCPU;

		private ScreenBufferState m_screenBufferState;
		private FormattedText m_formatedCPUText;
		private Brush m_backColor;
		int m_row;
		int m_col;
		bool m_selected;
		bool m_highlighted;
		bool m_marked;
		bool m_markBadlineCondition;
		bool m_markReady;
		bool m_current;

		/// <summary>
		/// s_typefaceCPU must be assigned first, because every GetFormattedStatusText overload
		/// reads it.
		/// </summary>
		static GraphContext()
		{
			s_typefaceCPU = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
			textMPlus = GetFormattedStatusText("M+");
			textGDollar = GetFormattedStatusText("G$", Brushes.DarkBlue);
			textVPlus = GetFormattedStatusText("V+");
			textVMinus = GetFormattedStatusText("V-");
			textCDollar = GetFormattedStatusText("C$", Brushes.DarkGreen);
			textIDollar = GetFormattedStatusText("I$");
			textHPlus = GetFormattedStatusText("H+");
			textHMinus = GetFormattedStatusText("H-");
			textBPlus = GetFormattedStatusText("B+", Brushes.DarkRed);
			textBMinus = GetFormattedStatusText("B-", Brushes.DarkRed);
		}

		/// <summary>
		/// Overloads default the brush to black and the size to 11 when these are not given.
		/// </summary>
		private static FormattedText GetFormattedStatusText(string text, double size)
		{
			return GetFormattedStatusText(text, Brushes.Black, size);
		}
		private static FormattedText GetFormattedStatusText(string text)
		{
			return GetFormattedStatusText(text, Brushes.Black, 11);
		}

		private static FormattedText GetFormattedStatusText(string text, Brush brush)
		{
			return new FormattedText(text,
				CultureInfo.CurrentCulture,
				FlowDirection.LeftToRight,
				s_typefaceCPU,
				11,
				brush);
		}

		private static FormattedText GetFormattedStatusText(string text, Brush brush, double size)
		{
			return new FormattedText(text,
				CultureInfo.CurrentCulture,
				FlowDirection.LeftToRight,
				s_typefaceCPU,
				size,
				brush);
		}

		/// <summary>
		/// Public repaint entry. DrawingCell calls RenderOpen, so each call replaces the whole
		/// previous drawing rather than adding to it.
		/// </summary>
		public void Render()
		{
			m_drawingCell.Render();
		}

		/// <summary>
		/// Layers are painted in order, and later layers cover earlier ones: background, mark
		/// overlay, top bars, swatches, labels, data, then CPU text.
		/// </summary>
		public void Render(DrawingContext drawingContext)
		{
			// The current cell gets a 2-unit red border and every other cell a 1-unit light-gray
			// one. All rectangles below that take a pen use this choice.
			Pen borderPen = m_current ? m_borderPenCurrent : m_borderPen;

			// Background priority: selected is gray, otherwise highlighted is light gray,
			// otherwise the cell's own back colour.
			if (m_selected)
			{
				drawingContext.DrawRectangle(Brushes.Gray, borderPen, new Rect(0, 0, ActualWidth, ActualHeight));
			}
			else if (m_highlighted)
			{
				drawingContext.DrawRectangle(Brushes.LightGray, borderPen, new Rect(0, 0, ActualWidth, ActualHeight));
			}
			else
			{
				drawingContext.DrawRectangle(m_backColor, borderPen, new Rect(0, 0, ActualWidth, ActualHeight));
			}

			if (m_marked)
			{
				drawingContext.DrawRectangle(m_markBrush, borderPen, new Rect(0, 0, ActualWidth, ActualHeight));
			}

			// Magenta 2-unit bar along the top edge.
			if (m_markBadlineCondition)
			{
				drawingContext.DrawRectangle(Brushes.Magenta, null, new Rect(0, 0, ActualWidth, 2));
			}

			// When both conditions are set, this red bar is drawn after the magenta one and covers
			// it.
			if (m_markReady)
			{
				drawingContext.DrawRectangle(Brushes.Red, null, new Rect(0, 0, ActualWidth, 2));
			}

			// Each value is written as four hex digits in brackets. For example, 26 and 255 give
			// "[001A][00FF]".
			var data = string.Empty;

			foreach (var value in State.Data)
			{
				data += string.Format("[{0:X4}]", value);
			}

			// Draw colors
			int x = 4;

			// 6x6 swatches at y = 2, stepping 8 units so there is a 2-unit gap. Three colours land
			// at x = 4, 12 and 20.
			foreach (var value in State.Colors)
			{
				drawingContext.DrawRectangle(m_colors[value], m_borderPen, new Rect(x, 2, 6, 6));
				x += 8;
			}

			// The labels row starts at (4, 10). Each set bit draws its label and advances x by 18.
			// Labels pack left to right in the order of these checks, not bit order. For example,
			// with only 0x1 and 0x4 set, M+ goes at 4, V- at 22, and the data text at 40.
			x = 4;
			int y = 10;

			var states = State.States;

			if ((states & 0x1) != 0)
			{
				drawingContext.DrawText(textMPlus, new Point(x, y));
				x += 18;
			}

			if ((states & 0x2) != 0)
			{
				drawingContext.DrawText(textVPlus, new Point(x, y));
				x += 18;
			}

			if ((states & 0x4) != 0)
			{
				drawingContext.DrawText(textVMinus, new Point(x, y));
				x += 18;
			}

			// This bit comes from the ScreenBufferStateInfo enum, but its label is placed by its
			// position in this sequence of checks.
			if ((states & (long)ScreenBufferStateInfo.ReadyForNewBadline) != 0)
			{
				// Allocates a new FormattedText on every render, unlike the static cached labels.
				drawingContext.DrawText(GetFormattedStatusText("R>", Brushes.Magenta), new Point(x, y));
				x += 18;
			}

			if ((states & 0x10) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("D+"), new Point(x, y));
				x += 18;
			}

			if ((states & 0x20) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("D-"), new Point(x, y));
				x += 18;
			}

			if ((states & 0x40) != 0)
			{
				drawingContext.DrawText(textBPlus, new Point(x, y));
				x += 18;
			}

			if ((states & 0x80) != 0)
			{
				drawingContext.DrawText(textBMinus, new Point(x, y));
				x += 18;
			}

			if ((states & 0x100) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("R+"), new Point(x, y));
				x += 18;
			}
		
			if ((states & 0x200) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("S&"), new Point(x, y));
				x += 18;
			}

			if ((states & 0x400) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("B&"), new Point(x, y));
				x += 18;
			}

			if ((states & 0x800) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("C&"), new Point(x, y));
				x += 18;
			}

			if ((states & 0x1000) != 0)
			{
				drawingContext.DrawText(textHPlus, new Point(x, y));
				x += 18;
			}

			if ((states & 0x2000) != 0)
			{
				drawingContext.DrawText(textHMinus, new Point(x, y));
				x += 18;
			}

			if ((states & 0x4000) != 0)
			{
				drawingContext.DrawText(textGDollar, new Point(x, y));
				x += 18;
			}

			if ((states & 0x8000) != 0)
			{
				drawingContext.DrawText(textCDollar, new Point(x, y));
				x += 18;
			}

			if ((states & 0x10000) != 0)
			{
				drawingContext.DrawText(textIDollar, new Point(x, y));
				x += 18;
			}

			if ((states & 0x80000) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("c$"), new Point(x, y));
				x += 18;
			}

			if ((states & 0x20000) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("X+", Brushes.Red), new Point(x, y));
				x += 18;
			}

			if ((states & 0x40000) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("X-", Brushes.Red), new Point(x, y));
				x += 18;
			}

			if ((states & 0x80000) != 0)
			{
				// RC0 is wider than the other labels, so the step is 24 instead of 18.
				drawingContext.DrawText(GetFormattedStatusText("RC0"), new Point(x, y));
				x += 24;
			}

			if ((states & 0x100000) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("MX"), new Point(x, y));
				x += 18;
			}

			if ((states & (long)ScreenBufferStateInfo.ReadyForNewBadlineTerminated) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("R<", Brushes.Magenta), new Point(x, y));
				x += 18;
			}

			if ((states & 0x400000) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("S>", Brushes.Magenta), new Point(x, y));
				x += 18;
			}

			if ((states & 0x800000) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("S<", Brushes.Magenta), new Point(x, y));
				x += 18;
			}

			if ((states & (long)ScreenBufferStateInfo.BadLineCondition) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("B>", Brushes.Magenta), new Point(x, y));
				x += 18;
			}

			if ((states & (long)ScreenBufferStateInfo.BadLineConditionTerminated) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("B<", Brushes.Magenta), new Point(x, y));
				x += 18;
			}

			if ((states & 0x4000000) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("@P"), new Point(x, y));
				x += 18;
			}

			if ((states & 0x8000000) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("@S"), new Point(x, y));
				x += 18;
			}

			if ((states & 0x10000000) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("@+"), new Point(x, y));
				x += 18;
			}

			if ((states & 0x20000000) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("@-"), new Point(x, y));
				x += 18;
			}

			if ((states & 0x40000000) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("*+"), new Point(x, y));
				x += 18;
			}

			if ((states & 0x80000000) != 0)
			{
				drawingContext.DrawText(GetFormattedStatusText("*-", Brushes.Magenta), new Point(x, y));
				x += 18;
			}

			// Data text follows the last drawn label on the same row, in size 10.
			drawingContext.DrawText(GetFormattedStatusText(data, 10), new Point(x, y));

			// m_formatedCPUText stays null until State is first assigned.
			if (m_formatedCPUText != null)
				drawingContext.DrawText(m_formatedCPUText, m_cpuTextPosition);
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			// Keeps the CPU text anchored 12 units above the bottom. A height of 40 places it at
			// (4, 28). This changes only the position; the cell is not redrawn until Render is
			// called.
			m_cpuTextPosition = new Point(4, sizeInfo.NewSize.Height - 12);
		}
	}
}
