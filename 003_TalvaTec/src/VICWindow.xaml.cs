using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;

using YACERuntime;

namespace TalvaTec
{
    /// <summary>
    /// Interaction logic for VICWindow.xaml
    /// </summary>
    public partial class VICWindow : Window
    {
        public readonly static DependencyProperty CurrentRasterlineProperty = DependencyProperty.Register("CurrentRasterline", typeof(int), typeof(VICWindow), new PropertyMetadata(0));
        public readonly static DependencyProperty CurrentRasterCycleProperty = DependencyProperty.Register("CurrentRasterCycle", typeof(int), typeof(VICWindow), new PropertyMetadata(0));
        public readonly static DependencyProperty CurrentRasterPositionProperty = DependencyProperty.Register("CurrentRasterPosition", typeof(string), typeof(VICWindow), new PropertyMetadata(""));
        
        private SolidColorBrush[] m_colors = { 
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x00, 0x00, 0x00)),
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xFF, 0xFF, 0xFF)),

            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x88, 0x00, 0x00)),
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xAA, 0xFF, 0xEE)),
            
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xCC, 0x44, 0xCC)),
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x00, 0xCC, 0x55)),
            
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x00, 0x00, 0xAA)),
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xEE, 0xEE, 0x77)),
            
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xDD, 0x88, 0x55)),
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x66, 0x44, 0x00)),
            
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xFF, 0x77, 0x77)),
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x33, 0x33, 0x33)),
           
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x77, 0x77, 0x77)),
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xAA, 0xFF, 0x66)),
            
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x00, 0x88, 0xFF)),
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xBB, 0xBB, 0xBB)),
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xFF, 0xFF, 0xFF))
        };

        private YACERuntime.Computer m_computer;

        private TimeSpan m_lastRenderTime;
        private GraphContext[,] m_cells = new GraphContext[130, 312];
        
        private GraphContext m_selectedGraphContext = null;
        private GraphContext m_lastMarkedPosition = null;


        public VICWindow(YACERuntime.Computer computer, GUICommand commandContinue, GUICommand commandStep)
        {
            m_computer = computer;

            CommandContinue = commandContinue;
            CommandStep = commandStep;

            InitializeComponent();
        }

        public GUICommand CommandContinue { get; private set; }
        public GUICommand CommandStep { get; private set; }

        private void UpdateData(ref ScreenBufferState[,] screenBufferStates)
        {
            for (int row = 0; row < 312; row++)
            {
                for (int col = 0; col < 130; col++)
                {
                    m_cells[col, row].State = screenBufferStates[row, col];
                }
            }
            if (checkBoxMarkBadlines.IsChecked != null)
            {
                MarkBadlinesCondition(checkBoxMarkBadlines.IsChecked.Value);
            }
            if (checkBoxMarkReady.IsChecked != null)
            {
                MarkReady(checkBoxMarkReady.IsChecked.Value);
            }
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
#if !PORTABLE
            using (var stream = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TalvaTec.Properties.Resources.VICFile)))
            {
                textBoxHints.SelectAll();
                textBoxHints.Selection.Load(stream.BaseStream, DataFormats.Rtf);
            }
#endif
            for (int rastCycle = 0; rastCycle < 130; rastCycle++)
            {
                TextBlock columnHeader = new TextBlock();
                columnHeader.VerticalAlignment = VerticalAlignment.Center;
                columnHeader.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                columnHeader.Text = string.Format("{0}{3}{1}{4}{2}", rastCycle, rastCycle / 2 + 1, rastCycle % 2 + 1, Environment.NewLine, 'Ø');
                columnHeader.TextAlignment = System.Windows.TextAlignment.Center;
                
                Grid.SetRow(columnHeader, rastCycle);
                Grid.SetColumn(columnHeader, 0);
                rowHeaderGrid.Children.Add(columnHeader);
            }

            for (int rastline = 0; rastline < 312; rastline++)
            {
                CheckBox rowHeader = new CheckBox();
                rowHeader.Tag = rastline;
                rowHeader.Checked += new RoutedEventHandler(checkBoxLineBreak_Checked);
                rowHeader.Unchecked += new RoutedEventHandler(checkBoxLineBreak_Unchecked);
                rowHeader.VerticalAlignment = VerticalAlignment.Center;
                rowHeader.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                rowHeader.Content = string.Format("{0}", rastline); 
                Grid.SetRow(rowHeader, 0);
                Grid.SetColumn(rowHeader, rastline);
                columnHeaderGrid.Children.Add(rowHeader);
            }

            List<SolidColorBrush> colors = m_colors.ToList();
            foreach (var color in colors)
            {
                color.Freeze();
            }

            for (int rastline = 0; rastline < 312; rastline++)
            {
                for (int cycle = 0; cycle < 130; cycle++)
                {
                    GraphContext cell = new GraphContext(rastline, cycle, (cycle / 2 + 1) % 2 == 0 ? Brushes.WhiteSmoke : Brushes.Beige, colors);
                    cell.State = new ScreenBufferState(0,"","",new int[0]);
                    cell.MouseLeftButtonDown += new MouseButtonEventHandler(cell_MouseLeftButtonDown);
                    cell.MouseRightButtonDown += new MouseButtonEventHandler(cell_MouseRightButtonDown);
                    cell.Margin = new Thickness(cycle * 90, rastline * 34, 0, 0);
                    cell.VerticalAlignment = VerticalAlignment.Top;
                    cell.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    cell.Width = 90;
                    cell.Height = 34;
                    m_cells[cycle, rastline] = cell;
                    cellGrid.Children.Add(cell);
                }
            }

            CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            RenderingEventArgs renderingEventArgs = e as RenderingEventArgs;

            if (m_lastRenderTime == renderingEventArgs.RenderingTime)
                return; 

            int actRastCycle = (int)(scrollViewCells.HorizontalOffset / 90.0);
            int actRastRow = (int)(scrollViewCells.VerticalOffset / 34.0);

            int maxRastCycle = actRastCycle + (int)(scrollViewCells.ViewportWidth / 90.0) + 1;
            int maxRastRow = actRastRow + (int)(scrollViewCells.ViewportHeight / 34.0) + 1;

            if (maxRastCycle > 130) maxRastCycle = 130;
            if (maxRastRow > 312) maxRastRow = 312;

            for (int row = actRastRow; row < maxRastRow; row++)
            {
                for (int col = actRastCycle; col < maxRastCycle; col++)
                {
                    GraphContext cell = m_cells[col, row];
                    cell.Render();
                }
            }

            m_lastRenderTime = renderingEventArgs.RenderingTime;
        }


        private void checkBoxLineBreak_Unchecked(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox == null)
                return;

            int rastline = (int) checkbox.Tag;
            m_computer.enableScreenLineBreak(rastline, false); 
        }

        private void checkBoxLineBreak_Checked(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox == null)
                return;

            int rastline = (int)checkbox.Tag;
            m_computer.enableScreenLineBreak(rastline, true); 
        }

        private void cell_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var cell = sender as GraphContext;
            if (cell != null)
            {
                cell.Marked = !cell.Marked;
            }
        }

        private void Highlight(int col, int row, bool highlight)
        {
            for (int i = 0; i < 130; i++)
            {
                m_cells[i, m_selectedGraphContext.Row].Highlighted = highlight;
            }
            for (int i = 0; i < 312; i++)
            {
                m_cells[m_selectedGraphContext.Column, i].Highlighted = highlight;
            }
        }

        private void cell_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_selectedGraphContext != null)
            {
                m_selectedGraphContext.Selected = false;
                Highlight(m_selectedGraphContext.Column, m_selectedGraphContext.Row, false);
            }

            var cell = sender as GraphContext;
            if (cell != null)
            {
                m_selectedGraphContext = cell;
                cell.Selected = true;
                Highlight(m_selectedGraphContext.Column, m_selectedGraphContext.Row, true);
            }
        }

        private void window_Initialized(object sender, EventArgs e)
        {
        }


        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            rowHeaderScroll.ScrollToHorizontalOffset(e.HorizontalOffset);
            columnHeaderScroll.ScrollToVerticalOffset(e.VerticalOffset);
        }

        private void MarkBadlinesCondition(bool mark)
        {
            bool isDMA = false;
            for (int row = 0; row < 312; row++)
            {
                for (int col = 0; col < 130; col++)
                {
                    if (mark)
                    {
                        if ((m_cells[col, row].State.States & (Int64)ScreenBufferStateInfo.BadLineCondition) != 0)
                        {
                            isDMA = true;
                        }
                        if ((m_cells[col, row].State.States & (Int64)ScreenBufferStateInfo.BadLineConditionTerminated) != 0)
                        {
                            isDMA = false;
                        }
                        m_cells[col, row].MarkBadlineCondition = isDMA;
                    }
                    else
                    {
                        m_cells[col, row].MarkBadlineCondition = false;
                    }
                }
            }
        }

        private void MarkReady(bool mark)
        {
            bool isReady = false;
            for (int row = 0; row < 312; row++)
            {
                for (int col = 0; col < 130; col++)
                {
                    if (mark)
                    {
                        if ((m_cells[col, row].State.States & (Int64)ScreenBufferStateInfo.ReadyForNewBadline) != 0)
                        {
                            isReady = true;
                        }
                        if ((m_cells[col, row].State.States & (Int64)ScreenBufferStateInfo.ReadyForNewBadlineTerminated) != 0)
                        {
                            isReady = false;
                        }
                        m_cells[col, row].MarkReadyCondition = isReady;
                    }
                    else
                    {
                        m_cells[col, row].MarkReadyCondition = false;
                    }
                }
            }
        }

        private void checkBoxMarkBadlines_Checked(object sender, RoutedEventArgs e)
        {
            MarkBadlinesCondition(true);
        }

        private void checkBoxMarkBadlines_Unchecked(object sender, RoutedEventArgs e)
        {
            MarkBadlinesCondition(false);
        }

        private void checkBoxMarkReady_Checked(object sender, RoutedEventArgs e)
        {
            MarkReady(true);
        }

        private void checkBoxMarkReady_Unchecked(object sender, RoutedEventArgs e)
        {
            MarkReady(false);
        }

        private void checkBoxDebug_Checked(object sender, RoutedEventArgs e)
        {
            m_computer.enableScreenTrace(true);
        }


        private void checkBoxDebug_Unchecked(object sender, RoutedEventArgs e)
        {
            m_computer.enableScreenTrace(false);
        }


        internal void MarkCurrentPosition(int rasterline, int rasterCycle)
        {
            if (m_lastMarkedPosition != null)
                m_lastMarkedPosition.MarkCurrent = false;

            m_cells[rasterCycle, rasterline].MarkCurrent = true;
            m_lastMarkedPosition = m_cells[rasterCycle, rasterline];

            CurrentRasterline = rasterline;
            CurrentRasterCycle = rasterCycle;
            CurrentRasterPosition = string.Format("Pos: {0} - {1}", rasterline, rasterCycle / 2 + 1);


            if (checkBoxAutoScroll.IsChecked != null && checkBoxAutoScroll.IsChecked.Value)
            {
                double xOffset = (rasterCycle - 3) * 90.0;
                double yOffset = (rasterline - 3) * 34.0;

                if (xOffset < 0.0) xOffset = 0.0;
                if (yOffset < 0.0) yOffset = 0.0;

                scrollViewCells.ScrollToHorizontalOffset(xOffset);
                scrollViewCells.ScrollToVerticalOffset(yOffset);
            }
        }

        public void DebugBreak(int rasterline, int rasterCycle)
        {
            MarkCurrentPosition(rasterline, rasterCycle);
            ScreenBufferState[,] states = m_computer.getScreenBufferStates();
            UpdateData(ref states);
        }

        private void window_Closed(object sender, EventArgs e)
        {
            CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
            m_computer.disableScreenLineBreaks();
            m_computer.enableScreenTrace(false);
        }

        public int CurrentRasterline
        {
            get { return (int)GetValue(CurrentRasterlineProperty); }
            set { SetValue(CurrentRasterlineProperty, value); }
        }

        public int CurrentRasterCycle
        {
            get { return (int)GetValue(CurrentRasterCycleProperty); }
            set { SetValue(CurrentRasterCycleProperty, value); }
        }

        public string CurrentRasterPosition
        {
            get { return (string)GetValue(CurrentRasterPositionProperty); }
            set { SetValue(CurrentRasterPositionProperty, value); }
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            double xOffset = (CurrentRasterCycle - 3) * 90.0;
            double yOffset = (CurrentRasterline - 3) * 34.0;

            if (xOffset < 0.0) xOffset = 0.0;
            if (yOffset < 0.0) yOffset = 0.0;

            scrollViewCells.ScrollToHorizontalOffset(xOffset);
            scrollViewCells.ScrollToVerticalOffset(yOffset);
        }
    }
}
