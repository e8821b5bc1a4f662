/*
 * A WPF key for an on-screen keyboard: it draws one or two glyphs and reports presses. The
 * constructor builds a fixed tree of a two-row panel with two image and two label slots, covered
 * by a rounded border. When DataContext supplies a list of ImageSource, or a char code or text
 * changes, UpdateImages fills the slots: a code below 512 indexes that list, otherwise the
 * matching text is shown. Mouse handlers change IsButtonDown, which recolours the border and
 * raises OnButton with the new state and the hex key code.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using System.Collections.Generic;

namespace TalvaTec.Controls
{
    public class KeyboardButtonControl : ContentControl
    {
        /// <summary>
        /// Raised with the new IsButtonDown value and KeyCode parsed as hex. When no handler is
        /// attached, KeyCode is never parsed.
        /// </summary>
        public event EventHandler<KeyboardButtonEvent> OnButton;

        public static readonly DependencyProperty PushButtonProperty = DependencyProperty.Register("PushButton", typeof(bool), typeof(KeyboardButtonControl),
            new PropertyMetadata(false));
        public static readonly DependencyProperty KeyCodeProperty = DependencyProperty.Register("KeyCode", typeof(string), typeof(KeyboardButtonControl),
            new PropertyMetadata(""));
        public static readonly DependencyProperty CharCodeDefaultProperty = DependencyProperty.Register("CharCodeDefault", typeof(int), typeof(KeyboardButtonControl),
            new PropertyMetadata(0));
        /// <summary>
        /// 999 is at or above 512, so by default the shift slot shows no image and falls back to
        /// Text1.
        /// </summary>
        public static readonly DependencyProperty CharCodeShiftProperty = DependencyProperty.Register("CharCodeShift", typeof(int), typeof(KeyboardButtonControl),
            new PropertyMetadata(999));
        public static readonly DependencyProperty CharCodeAlt1Property = DependencyProperty.Register("CharCodeAlt1", typeof(int), typeof(KeyboardButtonControl),
            new PropertyMetadata(999));
        public static readonly DependencyProperty CharCodeAlt2Property = DependencyProperty.Register("CharCodeAlt2", typeof(int), typeof(KeyboardButtonControl),
            new PropertyMetadata(999));
        public static readonly DependencyProperty CharAlternateProperty = DependencyProperty.Register("CharAlternate", typeof(int), typeof(KeyboardButtonControl),
            new PropertyMetadata(0));
        public static readonly DependencyProperty Text1Property = DependencyProperty.Register("Text1", typeof(string), typeof(KeyboardButtonControl),
            new PropertyMetadata(""));
        public static readonly DependencyProperty Text2Property = DependencyProperty.Register("Text2", typeof(string), typeof(KeyboardButtonControl),
            new PropertyMetadata(""));
        public static readonly DependencyProperty IsButtonDownProperty = DependencyProperty.Register("IsButtonDown", typeof(bool), typeof(KeyboardButtonControl),
            new PropertyMetadata(false));


        /// <summary>
        /// The outer grid holds the two-row panel with the border over it. Slot 1
        /// (m_image1/m_text1) belongs to CharCodeShift/Text1, and slot 2 (m_image2/m_text2) to
        /// CharCodeDefault/Text2.
        /// </summary>
        Grid m_grid;
        Grid m_gridPanel;
        Image m_image1;
        Image m_image2;
        Border m_border;
        Label m_text1;
        Label m_text2;

        public KeyboardButtonControl()
        {
            m_grid = new Grid();

            m_gridPanel = new Grid();
            m_image1 = new Image();
            m_image2 = new Image();
            m_text1 = new Label();
            m_text2 = new Label();
            m_border = new Border();

            // Two equal star rows let the two-glyph layout split the key height in half, e.g. 40
            // px becomes 20 px per row.
            RowDefinition topRow = new RowDefinition();
            topRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition bottomRow = new RowDefinition();
            bottomRow.Height = new GridLength(1, GridUnitType.Star);
            m_gridPanel.RowDefinitions.Add(topRow);
            m_gridPanel.RowDefinitions.Add(bottomRow);

            m_grid.Background = null;
            m_grid.VerticalAlignment = VerticalAlignment.Stretch;
            m_grid.HorizontalAlignment = HorizontalAlignment.Stretch;
            m_grid.Margin = new Thickness(0, 0, 0, 0);

            m_gridPanel.VerticalAlignment = VerticalAlignment.Stretch;
            m_gridPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
            m_gridPanel.Margin = new Thickness(2, 2, 2, 2);

            m_border.VerticalAlignment = VerticalAlignment.Stretch;
            m_border.HorizontalAlignment = HorizontalAlignment.Stretch;
            m_border.Margin = new Thickness(0, 0, 0, 0);
            m_border.BorderThickness = new Thickness(2, 2, 2, 2);
            m_border.CornerRadius = new CornerRadius(3);
            m_border.BorderBrush = Brushes.DarkGray;
            // The border is added last and lies over the whole key. A Transparent brush takes part
            // in hit testing while null does not, so a click anywhere inside the border reaches
            // the mouse handlers even though m_grid.Background is null.
            m_border.Background = Brushes.Transparent;


            m_text1.Foreground = Brushes.Black;
            m_text1.FontWeight = FontWeights.Bold;
            m_text1.FontSize = 9;
            m_text1.FontStretch = FontStretches.SemiCondensed;
            m_text1.VerticalContentAlignment = VerticalAlignment.Center;
            m_text1.HorizontalContentAlignment = HorizontalAlignment.Center;
            m_text1.Padding = new Thickness(0, 0, 0, 0);

            m_text2.Foreground = Brushes.Black;
            m_text2.FontWeight = FontWeights.Bold;
            m_text2.FontSize = 9;
            m_text2.FontStretch = FontStretches.SemiCondensed;
            m_text2.VerticalContentAlignment = VerticalAlignment.Center;
            m_text2.HorizontalContentAlignment = HorizontalAlignment.Center;
            m_text2.Padding = new Thickness(0, 0, 0, 0);


            Content = m_grid;

            // Children added later draw on top, so the border frame is drawn over the glyphs.
            // Within the panel, slot 1 draws above slot 2 where they overlap.
            m_grid.Children.Add(m_gridPanel);
            m_grid.Children.Add(m_border);
            m_gridPanel.Children.Add(m_image2);
            m_gridPanel.Children.Add(m_text2);
            m_gridPanel.Children.Add(m_image1);
            m_gridPanel.Children.Add(m_text1);

            // All slots start hidden until UpdateImages runs with an image list as DataContext.
            m_image1.Visibility = Visibility.Hidden;
            m_image2.Visibility = Visibility.Hidden;
            m_text1.Visibility = Visibility.Hidden;
            m_text2.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Only the DataContext, the default and shift codes and the two texts affect the glyphs.
        /// IsButtonDown affects only the border colour. Other properties, such as KeyCode, cause no
        /// redraw.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == DataContextProperty)
            {
                UpdateImages();
            }
            else if ((e.Property == CharCodeDefaultProperty) || (e.Property == CharCodeShiftProperty)
                    || (e.Property == Text1Property) || (e.Property == Text2Property))
            {
                UpdateImages();
            }
            else if (e.Property == IsButtonDownProperty)
            {
                UpdateButton();
            }
        }

        /// <summary>
        /// Black marks a pressed or toggled-on key, and dark gray a released one.
        /// </summary>
        private void UpdateButton()
        {
            if (IsButtonDown)
                m_border.BorderBrush = Brushes.Black;
            else
                m_border.BorderBrush = Brushes.DarkGray;
        }

        /// <summary>
        /// Does nothing until DataContext is an IList&lt;ImageSource&gt;, so code or text set
        /// earlier takes effect once the list arrives.
        /// </summary>
        private void UpdateImages()
        {
            IList<ImageSource> imageSources = DataContext as IList<ImageSource>;
            if (imageSources == null)
                return;

            // The two-row layout is used only when both slots have content, either an image code
            // below 512 or non-empty text. Example: CharCodeShift 999 with empty Text1 and
            // CharCodeDefault 5 makes the first operand false, so the single layout is used and
            // image 5 fills the whole key.
            bool use2chars = ((CharCodeShift < 512) || (!String.IsNullOrEmpty(Text1))) && ((CharCodeDefault < 512) || (!String.IsNullOrEmpty(Text2))) ;
            if (use2chars)
            {
                m_image1.Margin = new Thickness(0, 1, 0, 0);
                m_image2.Margin = new Thickness(0, 1, 0, 0);
                m_text1.Margin = new Thickness(0, 0, 0, 0);
                m_text2.Margin = new Thickness(0, 0, 0, 0);

                // Two-row layout: slot 1 goes in the top row and slot 2 in the bottom row, each
                // one row high.
                Grid.SetRow(m_image1, 0);
                Grid.SetRow(m_image2, 1);
                Grid.SetRowSpan(m_image1, 1);
                Grid.SetRowSpan(m_image2, 1);

                Grid.SetRow(m_text1, 0);
                Grid.SetRow(m_text2, 1);
                Grid.SetRowSpan(m_text1, 1);
                Grid.SetRowSpan(m_text2, 1);

                // Two-row labels drop to size 8. The single layout below does not set the size
                // back to the constructor's 9.
                m_text1.FontSize = 8;
                m_text2.FontSize = 8;
            }
            else
            {
                // Single layout: every element spans both rows, so whichever slot has content
                // fills the key.
                m_image1.Margin = new Thickness(1, 2, 1, 1);
                m_image2.Margin = new Thickness(1, 2, 1, 1);

                m_text1.Margin = new Thickness(0, 0, 0, 0);
                m_text2.Margin = new Thickness(0, 0, 0, 0);

                Grid.SetRow(m_image1, 0);
                Grid.SetRowSpan(m_image1, 2);

                Grid.SetRow(m_text1, 0);
                Grid.SetRowSpan(m_text1, 2);

                Grid.SetRow(m_image2, 0);
                Grid.SetRowSpan(m_image2, 2);

                Grid.SetRow(m_text2, 0);
                Grid.SetRowSpan(m_text2, 2);
            }
            
            // Everything is hidden first, so a slot left over from earlier codes or text
            // disappears when its content is removed.
            m_image1.Visibility = m_image2.Visibility = m_text1.Visibility = m_text2.Visibility = Visibility.Hidden;
            if (CharCodeShift < 512)
            {
                // The code is used directly as a list index. It must be zero or more and below the
                // list's Count, or the indexer throws.
                m_image1.Source = imageSources[CharCodeShift];
                m_image1.VerticalAlignment = VerticalAlignment.Stretch;
                m_image1.HorizontalAlignment = HorizontalAlignment.Center;
                m_image1.Visibility = Visibility.Visible;
            }
            else if (!String.IsNullOrEmpty(Text1))
            {
                m_text1.Content = Text1;
                m_text1.VerticalAlignment = VerticalAlignment.Stretch;
                m_text1.HorizontalAlignment = HorizontalAlignment.Stretch;
                m_text1.Visibility = Visibility.Visible;
            }

            if (CharCodeDefault < 512)
            {
                // By default CharCodeDefault is 0, so without other settings the key shows the
                // first image in the list.
                m_image2.Source = imageSources[CharCodeDefault];
                m_image2.VerticalAlignment = VerticalAlignment.Stretch;
                m_image2.HorizontalAlignment = HorizontalAlignment.Center;
                m_image2.Visibility = Visibility.Visible;
            }
            else if (!String.IsNullOrEmpty(Text2))
            {
                m_text2.Content = Text2;
                m_text2.VerticalAlignment = VerticalAlignment.Stretch;
                m_text2.HorizontalAlignment = HorizontalAlignment.Stretch;
                m_text2.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// In push mode a press always sets the key down. Otherwise each press flips the state, and
        /// the event is raised on every press with the state after the flip.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (PushButton)
            {
                IsButtonDown = true;
            }
            else
            {
                IsButtonDown = !IsButtonDown;
            }

            if (OnButton != null)
            {
                // KeyCode must have a two-character prefix followed by hex digits, e.g. "0x1C"
                // parses to 28. A shorter string makes Substring throw, and non-hex digits make
                // Parse throw.
                OnButton(this, new KeyboardButtonEvent(IsButtonDown, UInt32.Parse(KeyCode.Substring(2), System.Globalization.NumberStyles.HexNumber)));
            }
        }

        /// <summary>
        /// Only push mode reports a release. In toggle mode, mouse up changes nothing, and the
        /// state stays until the next press.
        /// </summary>
        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            if (PushButton)
            {
                IsButtonDown = false;
                if (OnButton != null)
                {
                    OnButton(this, new KeyboardButtonEvent(IsButtonDown, UInt32.Parse(KeyCode.Substring(2), System.Globalization.NumberStyles.HexNumber)));
                }
            }
        }

        /// <summary>
        /// If a held push key loses the pointer, it is released and reports false. This way a press
        /// dragged off the control still gets a release, since no mouse capture is taken.
        /// </summary>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // The IsButtonDown check keeps a pointer passing over an unpressed key from raising an
            // extra release.
            if (IsButtonDown && PushButton)
            {
                IsButtonDown = false;
                if (OnButton != null)
                {
                    OnButton(this, new KeyboardButtonEvent(IsButtonDown, UInt32.Parse(KeyCode.Substring(2), System.Globalization.NumberStyles.HexNumber)));
                }
            }
        }


        /// <summary>
        /// When true, the key is down only while the mouse is held. When false, each press toggles
        /// it.
        /// </summary>
        [System.ComponentModel.Description("Push Button - toggles state")]
        [System.ComponentModel.Category("Key Properties")]
        public bool PushButton
        {
            get { return (bool)GetValue(PushButtonProperty); }
            set { SetValue(PushButtonProperty, value); }
        }

        /// <summary>
        /// Only read by the mouse handlers when a subscriber exists; see the format rule at the
        /// parse call.
        /// </summary>
        [System.ComponentModel.Description("Key Code")]
        [System.ComponentModel.Category("Key Properties")]
        public string KeyCode
        {
            get { return (string)GetValue(KeyCodeProperty); }
            set { SetValue(KeyCodeProperty, value); }
        }

        [System.ComponentModel.Description("Char Code for Image")]
        [System.ComponentModel.Category("Key Properties")]
        public int CharCodeDefault
        {
            get { return (int)GetValue(CharCodeDefaultProperty); }
            set { SetValue(CharCodeDefaultProperty, value); }
        }

        [System.ComponentModel.Description("Char Code for Image with pressed shift")]
        [System.ComponentModel.Category("Key Properties")]
        public int CharCodeShift
        {
            get { return (int)GetValue(CharCodeShiftProperty); }
            set { SetValue(CharCodeShiftProperty, value); }
        }

        [System.ComponentModel.Description("Char Code for Image with pressed modifier 1")]
        [System.ComponentModel.Category("Key Properties")]
        public int CharCodeAlt1
        {
            get { return (int)GetValue(CharCodeAlt1Property); }
            set { SetValue(CharCodeAlt1Property, value); }
        }

        [System.ComponentModel.Description("Char Code for Image with pressed modifier 2")]
        [System.ComponentModel.Category("Key Properties")]
        public int CharCodeAlt2
        {
            get { return (int)GetValue(CharCodeAlt2Property); }
            set { SetValue(CharCodeAlt2Property, value); }
        }

        /// <summary>
        /// Stored as a dependency property. Changing it does not make UpdateImages redraw.
        /// </summary>
        [System.ComponentModel.Description("Active alternation index (0=default)")]
        [System.ComponentModel.Category("Key Properties")]
        public int CharAlternate
        {
            get { return (int)GetValue(CharAlternateProperty); }
            set { SetValue(CharAlternateProperty, value); }
        }

        /// <summary>
        /// Shown in slot 1 (top row in the two-row layout) when CharCodeShift is 512 or more.
        /// </summary>
        [System.ComponentModel.Description("Text Lower")]
        [System.ComponentModel.Category("Key Properties")]
        public string Text1
        {
            get { return (string)GetValue(Text1Property); }
            set { SetValue(Text1Property, value); }
        }

        /// <summary>
        /// Shown in slot 2 (bottom row in the two-row layout) when CharCodeDefault is 512 or more.
        /// </summary>
        [System.ComponentModel.Description("Text Upper")]
        [System.ComponentModel.Category("Key Properties")]
        public string Text2
        {
            get { return (string)GetValue(Text2Property); }
            set { SetValue(Text2Property, value); }
        }

        /// <summary>
        /// Setting this from code also recolours the border through OnPropertyChanged, but raises
        /// no OnButton event.
        /// </summary>
        [System.ComponentModel.Description("Current visual state")]
        [System.ComponentModel.Category("Key Properties")]
        public bool IsButtonDown
        {
            get { return (bool)GetValue(IsButtonDownProperty); }
            set { SetValue(IsButtonDownProperty, value); }
        }

    }
}
