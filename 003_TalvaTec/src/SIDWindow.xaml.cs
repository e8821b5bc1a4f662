/*
 * Drives an emulated SID sound chip from a WPF window. Each bound property setter stores its value
 * in a field and then rewrites, through m_audioSID.RegisterWrite, the whole chip register that
 * holds it, because most registers pack several settings. Voice registers sit at a 7-byte stride:
 * voice 0 at 0x00, voice 1 at 0x07 and voice 2 at 0x0E. Filter and volume live at 0x15 to 0x18.
 * The same update helpers refresh the value labels. A separate path copies the chip's oscillator
 * sample buffer into a polygon and a level bar, either on a button click or from a 500 ms timer
 * marshalled onto the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Media;
using YACERuntime;

namespace TalvaTec
{
	public partial class SIDWindow : Window
	{
		// Frequency Response of the VOICE NOTE {1}
		//      frequency
		//      ========= * Fclk    (with Fclk = clock frequency)
		//        16.777216
		// provided the Accumulator is clocked by Phase 2 of the 6510/8500.
		//
		// The 16 bits (0-$FFFF) have a weight value of:
		// Fclk = { 985248  Hz PAL-B (0.985MHz)
		//        {1022730  Hz NTSC-M (1.02MHz)
		//        { 982800  Hz (old chips)
		//        {1000000  Hz default

		//               Voice 1  Voice 2  Voice 3
		// Bit   0      =     1Hz    0.0596   16Hz
		//       1      =     2Hz    0.1192   32Hz
		//       2      =     4Hz    0.2384   64Hz
		//       3      =     8Hz    0.4768  128Hz
		//       4      =    16Hz    0.9537  256Hz
		//       5      =    32Hz    1.9073  512Hz
		//       6      =    64Hz    3.8147     1Hz
		//       7      =   128Hz    7.6294     2Hz
		//       8      =   256Hz   15.2588   512Hz
		//       9      =   512Hz   30.5176 1.024Hz
		//      10      = 1.024Hz   61.0352 2.048Hz
		//      11      = 2.048Hz  122.0703 4.096Hz
		//      12      = 4.096Hz  244.1410 8.192Hz
		//      13      = 8.192Hz  488.2813 16.384Hz
		//      14      =16.384Hz  976.5625 32.768Hz
		//      15      =32.768Hz 1953.1250 65.536Hz

		private int m_volume;
		/// <summary>
		/// Filter cutoff as an 11-bit value, split by updateFilterCutoff into the 3 low bits for
		/// 0x15 and the 8 high bits for 0x16.
		/// </summary>
		private int m_cutoff;
		/// <summary>
		/// Resonance nibble, stored in the upper 4 bits of 0x17 next to the per-voice filter
		/// routing bits.
		/// </summary>
		private int m_resonance;
		/// <summary>
		/// Per voice, whether its output goes through the filter; these are bits 0 to 2 of register
		/// 0x17.
		/// </summary>
		private bool[] m_filterOSC;
		/// <summary>
		/// The LP, BP and HP mode flags go to bits 4, 5 and 6 of 0x18, a register shared with
		/// volume and m_osc3Off.
		/// </summary>
		private bool m_filterLP;
		private bool m_filterBP;
		private bool m_filterHP;
		/// <summary>
		/// Indexed [voice, wave], where wave 0 to 3 are triangle, sawtooth, square and noise,
		/// written to control register bits 4 to 7.
		/// </summary>
		private bool[,] m_oscWave;
		/// <summary>
		/// 16-bit frequency per voice, split into a low and a high byte at voice offsets 0 and 1.
		/// </summary>
		private int[] m_oscFrequence;
		/// <summary>
		/// Attack/decay and sustain/release are nibbles per voice; values above 15 are masked to
		/// their low 4 bits when written.
		/// </summary>
		private int[] m_oscAttack;
		private int[] m_oscDecay;
		private int[] m_oscSustain;
		private int[] m_oscRelease;
		/// <summary>
		/// 12-bit pulse width per voice; only bits 0 to 11 reach the registers at offsets 2 and 3.
		/// </summary>
		private int[] m_oscPulse;
		/// <summary>
		/// Test, ring, sync and gate map to bits 3, 2, 1 and 0 of each voice's control register at
		/// offset 4.
		/// </summary>
		private bool[] m_oscTest;
		private bool[] m_oscRing;
		private bool[] m_oscSync;
		private bool[] m_oscGate;
		private bool m_osc3Off;
		private AudioSID m_audioSID;

		/// <summary>
		/// Once enabled by the auto-refresh checkbox, fires every 500 ms on a thread-pool thread;
		/// it starts disabled.
		/// </summary>
		private System.Timers.Timer m_refreshTimer = new System.Timers.Timer(500);
		/// <summary>
		/// Creates every per-voice array with 3 entries and the chip wrapper before loading the
		/// XAML, and disposes the timer when the window closes.
		/// </summary>
		public SIDWindow(Computer computer)
		{
			m_oscFrequence = new int[3] { 0, 0, 0 };
			m_oscPulse= new int[3] { 0, 0, 0 };
			m_oscAttack= new int[3] { 0, 0, 0 };
			m_oscDecay= new int[3] { 0, 0, 0 };
			m_oscSustain= new int[3] { 0, 0, 0 };
			m_oscRelease= new int[3] { 0, 0, 0 };
			m_oscTest = new bool[3] { false, false, false };
			m_oscRing = new bool[3] { false, false, false };
			m_oscSync = new bool[3] { false, false, false };
			m_oscGate = new bool[3] { false, false, false };
			m_oscWave = new bool[3, 4] { { false, false, false, false }, { false, false, false, false }, { false, false, false, false } };
			m_filterOSC = new bool[3] { false, false, false };
			m_osc3Off = false;
			m_audioSID = new AudioSID(computer);
			InitializeComponent();
			m_refreshTimer.Elapsed += m_refreshTimer_Elapsed;
			Closed += (sender, e) => m_refreshTimer.Dispose();

		}
		/// <summary>
		/// Bit 7 of 0x18; setting it rewrites the whole register, so the current volume and filter
		/// modes are written again as well.
		/// </summary>
		public bool OSC3Off
		{
			get
			{
				return m_osc3Off;
			}
			set
			{
				m_osc3Off = value;
				updateReg18();
			}
		}

		/// <summary>
		/// Each Test, Sync, Gate and Ring setter rebuilds its voice's full control register from
		/// all eight cached flags, so toggling one flag keeps the waveform bits.
		/// </summary>
		public bool OSC1Test
		{
			get
			{
				return m_oscTest[0];
			}
			set
			{
				m_oscTest[0] = value;
				updateReg04X(0);
			}
		}
		public bool OSC1Sync
		{
			get
			{
				return m_oscSync[0];
			}
			set
			{
				m_oscSync[0] = value;
				updateReg04X(0);
			}
		}
		public bool OSC1Gate
		{
			get
			{
				return m_oscGate[0];
			}
			set
			{
				m_oscGate[0] = value;
				updateReg04X(0);
			}
		}
		public bool OSC1Ring
		{
			get
			{
				return m_oscRing[0];
			}
			set
			{
				m_oscRing[0] = value;
				updateReg04X(0);
			}
		}



		/// <summary>
		/// The second voice's control register is 0x04 + 7 = 0x0B.
		/// </summary>
		public bool OSC2Test
		{
			get
			{
				return m_oscTest[1];
			}
			set
			{
				m_oscTest[1] = value;
				updateReg04X(1);
			}
		}
		public bool OSC2Sync
		{
			get
			{
				return m_oscSync[1];
			}
			set
			{
				m_oscSync[1] = value;
				updateReg04X(1);
			}
		}
		public bool OSC2Gate
		{
			get
			{
				return m_oscGate[1];
			}
			set
			{
				m_oscGate[1] = value;
				updateReg04X(1);
			}
		}
		public bool OSC2Ring
		{
			get
			{
				return m_oscRing[1];
			}
			set
			{
				m_oscRing[1] = value;
				updateReg04X(1);
			}
		}


		/// <summary>
		/// The third voice's control register is 0x04 + 2 * 7 = 0x12.
		/// </summary>
		public bool OSC3Test
		{
			get
			{
				return m_oscTest[2];
			}
			set
			{
				m_oscTest[2] = value;
				updateReg04X(2);
			}
		}
		public bool OSC3Sync
		{
			get
			{
				return m_oscSync[2];
			}
			set
			{
				m_oscSync[2] = value;
				updateReg04X(2);
			}
		}
		public bool OSC3Gate
		{
			get
			{
				return m_oscGate[2];
			}
			set
			{
				m_oscGate[2] = value;
				updateReg04X(2);
			}
		}
		public bool OSC3Ring
		{
			get
			{
				return m_oscRing[2];
			}
			set
			{
				m_oscRing[2] = value;
				updateReg04X(2);
			}
		}


		/// <summary>
		/// Attack shares offset 5 with decay, attack in the high nibble: attack 10 with decay 3
		/// gives (10 &lt;&lt; 4) | 3 = 0xA3.
		/// </summary>
		public int OSC1Attack
		{
			get
			{
				return m_oscAttack[0];
			}
			set
			{
				m_oscAttack[0] = value;
				updateOSCAttackDecay(0);
			}
		}
		public int OSC1Decay
		{
			get
			{
				return m_oscDecay[0];
			}
			set
			{
				m_oscDecay[0] = value;
				updateOSCAttackDecay(0);
			}
		}
		/// <summary>
		/// Sustain and release share offset 6 in the same way, with sustain in the high nibble.
		/// </summary>
		public int OSC1Sustain
		{
			get
			{
				return m_oscSustain[0];
			}
			set
			{
				m_oscSustain[0] = value;
				updateOSCSustainRelease(0);
			}
		}
		public int OSC1Release
		{
			get
			{
				return m_oscRelease[0];
			}
			set
			{
				m_oscRelease[0] = value;
				updateOSCSustainRelease(0);
			}
		}


		public int OSC2Attack
		{
			get
			{
				return m_oscAttack[1];
			}
			set
			{
				m_oscAttack[1] = value;
				updateOSCAttackDecay(1);
			}
		}
		public int OSC2Decay
		{
			get
			{
				return m_oscDecay[1];
			}
			set
			{
				m_oscDecay[1] = value;
				updateOSCAttackDecay(1);
			}
		}
		public int OSC2Sustain
		{
			get
			{
				return m_oscSustain[1];
			}
			set
			{
				m_oscSustain[1] = value;
				updateOSCSustainRelease(1);
			}
		}
		public int OSC2Release
		{
			get
			{
				return m_oscRelease[1];
			}
			set
			{
				m_oscRelease[1] = value;
				updateOSCSustainRelease(1);
			}
		}


		public int OSC3Attack
		{
			get
			{
				return m_oscAttack[2];
			}
			set
			{
				m_oscAttack[2] = value;
				updateOSCAttackDecay(2);
			}
		}
		public int OSC3Decay
		{
			get
			{
				return m_oscDecay[2];
			}
			set
			{
				m_oscDecay[2] = value;
				updateOSCAttackDecay(2);
			}
		}
		public int OSC3Sustain
		{
			get
			{
				return m_oscSustain[2];
			}
			set
			{
				m_oscSustain[2] = value;
				updateOSCSustainRelease(2);
			}
		}
		public int OSC3Release
		{
			get
			{
				return m_oscRelease[2];
			}
			set
			{
				m_oscRelease[2] = value;
				updateOSCSustainRelease(2);
			}
		}


		/// <summary>
		/// Example: 0x1234 on voice 0 writes 0x34 to 0x00 and 0x12 to 0x01; the masks drop any bits
		/// above 16.
		/// </summary>
		public int OSC1Frequence
		{
			get
			{
				return m_oscFrequence[0];
			}
			set
			{
				m_oscFrequence[0] = value;
				updateOSCFrequence(0);
			}
		}
		public int OSC2Frequence
		{
			get
			{
				return m_oscFrequence[1];
			}
			set
			{
				m_oscFrequence[1] = value;
				updateOSCFrequence(1);
			}
		}
		public int OSC3Frequence
		{
			get
			{
				return m_oscFrequence[2];
			}
			set
			{
				m_oscFrequence[2] = value;
				updateOSCFrequence(2);
			}
		}

		/// <summary>
		/// Example: 0x9AB writes 0xAB to offset 2 and 9 to offset 3; bits from 12 upward are
		/// dropped.
		/// </summary>
		public int OSC1Pulse
		{
			get
			{
				return m_oscPulse[0];
			}
			set
			{
				m_oscPulse[0] = value;
				updateOSCPulse(0);
			}
		}
		public int OSC2Pulse
		{
			get
			{
				return m_oscPulse[1];
			}
			set
			{
				m_oscPulse[1] = value;
				updateOSCPulse(1);
			}
		}
		public int OSC3Pulse
		{
			get
			{
				return m_oscPulse[2];
			}
			set
			{
				m_oscPulse[2] = value;
				updateOSCPulse(2);
			}
		}


		/// <summary>
		/// Wave setters change one flag only; the write goes through updateReg04X, which also
		/// carries the gate and the other control bits.
		/// </summary>
		public bool OSC1WaveTriangle
		{
			get
			{
				return m_oscWave[0, 0];
			}
			set
			{
				m_oscWave[0, 0] = value;
				updateOSCWave(0);
			}
		}
		public bool OSC1WaveSawtooth
		{
			get
			{
				return m_oscWave[0, 1];
			}
			set
			{
				m_oscWave[0, 1] = value;
				updateOSCWave(0);
			}
		}
		public bool OSC1WaveSquare
		{
			get
			{
				return m_oscWave[0, 2];
			}
			set
			{
				m_oscWave[0, 2] = value;
				updateOSCWave(0);
			}
		}
		public bool OSC1WaveNoise
		{
			get
			{
				return m_oscWave[0, 3];
			}
			set
			{
				m_oscWave[0, 3] = value;
				updateOSCWave(0);
			}
		}

		public bool OSC2WaveTriangle
		{
			get
			{
				return m_oscWave[1, 0];
			}
			set
			{
				m_oscWave[1, 0] = value;
				updateOSCWave(1);
			}
		}
		public bool OSC2WaveSawtooth
		{
			get
			{
				return m_oscWave[1, 1];
			}
			set
			{
				m_oscWave[1, 1] = value;
				updateOSCWave(1);
			}
		}
		public bool OSC2WaveSquare
		{
			get
			{
				return m_oscWave[1, 2];
			}
			set
			{
				m_oscWave[1, 2] = value;
				updateOSCWave(1);
			}
		}
		public bool OSC2WaveNoise
		{
			get
			{
				return m_oscWave[1, 3];
			}
			set
			{
				m_oscWave[1, 3] = value;
				updateOSCWave(1);
			}
		}

		public bool OSC3WaveTriangle
		{
			get
			{
				return m_oscWave[2, 0];
			}
			set
			{
				m_oscWave[2, 0] = value;
				updateOSCWave(2);
			}
		}
		public bool OSC3WaveSawtooth
		{
			get
			{
				return m_oscWave[2, 1];
			}
			set
			{
				m_oscWave[2, 1] = value;
				updateOSCWave(2);
			}
		}
		public bool OSC3WaveSquare
		{
			get
			{
				return m_oscWave[2, 2];
			}
			set
			{
				m_oscWave[2, 2] = value;
				updateOSCWave(2);
			}
		}
		public bool OSC3WaveNoise
		{
			get
			{
				return m_oscWave[2, 3];
			}
			set
			{
				m_oscWave[2, 3] = value;
				updateOSCWave(2);
			}
		}


		/// <summary>
		/// LP, BP and HP are independent bits in 0x18, so they can be combined.
		/// </summary>
		public bool FilterLP
		{
			get
			{
				return m_filterLP;
			}
			set
			{
				m_filterLP = value;
				updateFilterType();
			}
		}

		public bool FilterBP
		{
			get
			{
				return m_filterBP;
			}
			set
			{
				m_filterBP = value;
				updateFilterType();
			}
		}

		public bool FilterHP
		{
			get
			{
				return m_filterHP;
			}
			set
			{
				m_filterHP = value;
				updateFilterType();
			}
		}
		/// <summary>
		/// Routing flag for voice 0; the index passed on is unused, and register 0x17 is rebuilt
		/// from all three flags.
		/// </summary>
		public bool OSC1Filter
		{
			get
			{
				return m_filterOSC[0];
			}
			set
			{
				m_filterOSC[0] = value;
				updateOSCFilter(0);
			}
		}
		public bool OSC2Filter
		{
			get
			{
				return m_filterOSC[1];
			}
			set
			{
				m_filterOSC[1] = value;
				updateOSCFilter(1);
			}
		}
		public bool OSC3Filter
		{
			get
			{
				return m_filterOSC[2];
			}
			set
			{
				m_filterOSC[2] = value;
				updateOSCFilter(2);
			}
		}
		/// <summary>
		/// Cutoff 0x5A3 writes 3 to 0x15 and 0xB4 to 0x16; values above 0x7FF lose their high bits.
		/// </summary>
		public int Cutoff
		{
			get
			{
				return m_cutoff;
			}
			set
			{
				m_cutoff = value;
				updateFilterCutoff();
			}
		}
		public int Resonance
		{
			get
			{
				return m_resonance;
			}
			set
			{
				m_resonance = value;
				updateFilterResonance();
			}
		}
		/// <summary>
		/// The register receives only the low 4 bits, but the label shows the stored value as it
		/// is.
		/// </summary>
		public int Volume
		{
			get
			{
				return m_volume;
			}
			set
			{
				m_volume = value;
				updateVolume();
			}
		}


		/// <summary>
		/// Returns the mask for one flag: boolBit(true, 5) is 0x20, and false is always 0.
		/// </summary>
		private static int boolBit(bool v, int bit)
		{
			return v ? 1 << bit : 0;
		}
		/// <summary>
		/// Masks v, then shifts left for a positive bitShift or right for a negative one:
		/// bits(0x9AB, 0xf00, -8) = 0x900 &gt;&gt; 8 = 9, and bits(10, 0x0f, 4) = 0xA0.
		/// </summary>
		private static int bits(int v, int mask, int bitShift)
		{
			if (bitShift < 0)
			{
				return (v & mask) >> -bitShift;
			}
			else
			{
				return (v & mask) << bitShift;
			}
		}
		/// <summary>
		/// Register 0x17 holds resonance in bits 4 to 7 and filter routing for voices 0 to 2 in
		/// bits 0 to 2; resonance 5 with only voice 1 filtered gives 0x52.
		/// </summary>
		private void updateReg17()
		{
			m_audioSID.RegisterWrite(
					0x17,
					bits(m_resonance, 0x000f, 4)
					| boolBit(m_filterOSC[0], 0)
					| boolBit(m_filterOSC[1], 1)
					| boolBit(m_filterOSC[2], 2));

			labelResonance.Content = String.Format("{0}", m_resonance);
		}
		/// <summary>
		/// Register 0x18 holds volume in bits 0 to 3, LP/BP/HP in bits 4 to 6 and voice-3 off in
		/// bit 7; every setter touching any of these ends up here.
		/// </summary>
		private void updateReg18()
		{
			m_audioSID.RegisterWrite(
					0x18,
					bits(m_volume, 0x000f, 0)
					| boolBit(m_filterLP, 4)
					| boolBit(m_filterBP, 5)
					| boolBit(m_filterHP, 6)
					 | boolBit(m_osc3Off, 7)
					);
			labelVolume.Content = String.Format("{0}", m_volume);
		}

		/// <summary>
		/// Control register for the voice, at 0x04, 0x0B or 0x12; triangle plus gate gives 0x11.
		/// </summary>
		private void updateReg04X(int oscIndex)
		{

			m_audioSID.RegisterWrite(
					0x04 + oscIndex * 7,
					boolBit(m_oscWave[oscIndex, 0], 4)
					| boolBit(m_oscWave[oscIndex, 1], 5)
					| boolBit(m_oscWave[oscIndex, 2], 6)
					| boolBit(m_oscWave[oscIndex, 3], 7)
					| boolBit(m_oscTest[oscIndex], 3)
					| boolBit(m_oscRing[oscIndex], 2)
					| boolBit(m_oscSync[oscIndex], 1)
					| boolBit(m_oscGate[oscIndex], 0)
					);
		}
		private void updateVolume()
		{
			updateReg18();
		}
		private void updateFilterResonance()
		{
			updateReg17();
		}
		private void updateFilterCutoff()
		{
			m_audioSID.RegisterWrite(
					0x15,
					m_cutoff & 7);
			m_audioSID.RegisterWrite(
					0x16,
					(m_cutoff & 0x7f8) >> 3);

			// The label shows the raw value next to the frequency converted by the chip wrapper.
			labelCutoff.Content = String.Format("{0}={1}Hz", m_cutoff, m_audioSID.audioDataToCutoffFrequence(m_cutoff));

		}

		private void updateFilterType()
		{
			updateReg18();
		}

		private void updateOSCFilter(int oscIndex)
		{
			updateReg17();
		}
		private void updateOSCWave(int oscIndex)
		{
			updateReg04X(oscIndex);
		}
		private void updateOSCPulse(int oscIndex)
		{
			m_audioSID.RegisterWrite(
					0x02 + oscIndex * 7,
					bits(m_oscPulse[oscIndex], 0xff, 0));
			m_audioSID.RegisterWrite(
					0x03 + oscIndex * 7,
					bits(m_oscPulse[oscIndex], 0xf00, -8));

			// All three pulse labels are redrawn whichever voice changed; the frequency, envelope
			// helpers below do the same.
			labelOSC1Pulsewidth.Content = String.Format("{0}={1}%", m_oscPulse[0], m_audioSID.audioDataToPulseWidth(m_oscPulse[0]));
			labelOSC2Pulsewidth.Content = String.Format("{0}={1}%", m_oscPulse[1], m_audioSID.audioDataToPulseWidth(m_oscPulse[1]));
			labelOSC3Pulsewidth.Content = String.Format("{0}={1}%", m_oscPulse[2], m_audioSID.audioDataToPulseWidth(m_oscPulse[2]));
		}
		private void updateOSCFrequence(int oscIndex)
		{
			m_audioSID.RegisterWrite(
					0x00 + oscIndex * 7,
					bits(m_oscFrequence[oscIndex], 0xff, 0));
			m_audioSID.RegisterWrite(
					0x01 + oscIndex * 7,
					bits(m_oscFrequence[oscIndex], 0xff00, -8));

			labelOSC1Frequence.Content = String.Format("{0}={1}Hz", m_oscFrequence[0], m_audioSID.audioDataToFrequence(m_oscFrequence[0]));
			labelOSC2Frequence.Content = String.Format("{0}={1}Hz", m_oscFrequence[1], m_audioSID.audioDataToFrequence(m_oscFrequence[1]));
			labelOSC3Frequence.Content = String.Format("{0}={1}Hz", m_oscFrequence[2], m_audioSID.audioDataToFrequence(m_oscFrequence[2]));

		}

		private void updateOSCAttackDecay(int oscIndex)
		{
			m_audioSID.RegisterWrite(
					0x05 + oscIndex * 7,
					bits(m_oscAttack[oscIndex], 0x0f, 4) | bits(m_oscDecay[oscIndex], 0x0f, 0));

			labelOSC1Attack.Content = String.Format("{0}", m_oscAttack[0]);
			labelOSC2Attack.Content = String.Format("{0}", m_oscAttack[1]);
			labelOSC3Attack.Content = String.Format("{0}", m_oscAttack[2]);

			labelOSC1Decay.Content = String.Format("{0}", m_oscDecay[0]);
			labelOSC2Decay.Content = String.Format("{0}", m_oscDecay[1]);
			labelOSC3Decay.Content = String.Format("{0}", m_oscDecay[2]);
		}
		private void updateOSCSustainRelease(int oscIndex)
		{
			m_audioSID.RegisterWrite(
					0x06 + oscIndex * 7,
					bits(m_oscSustain[oscIndex], 0x0f, 4) | bits(m_oscRelease[oscIndex], 0x0f, 0));

			labelOSC1Sustain.Content = String.Format("{0}", m_oscSustain[0]);
			labelOSC2Sustain.Content = String.Format("{0}", m_oscSustain[1]);
			labelOSC3Sustain.Content = String.Format("{0}", m_oscSustain[2]);


			labelOSC1Release.Content = String.Format("{0}", m_oscRelease[0]);
			labelOSC2Release.Content = String.Format("{0}", m_oscRelease[1]);
			labelOSC3Release.Content = String.Format("{0}", m_oscRelease[2]);
		}

		/// <summary>
		/// Resets each field through its property, so each assignment issues its own register
		/// write; sustain goes to 15, the highest nibble, and everything else to zero or off.
		/// </summary>
		private void ButtonReset_Click(object sender, RoutedEventArgs e)
		{
			OSC3Off = false;
			OSC1Attack = OSC2Attack = OSC3Attack = 0;
			OSC1Decay = OSC2Decay = OSC3Decay = 0;
			OSC1Sustain = OSC2Sustain = OSC3Sustain = 15;
			OSC1Release = OSC2Release = OSC3Release = 0;

			OSC1WaveNoise = OSC1WaveSawtooth = OSC1WaveSquare = OSC1WaveTriangle = false;
			OSC2WaveNoise = OSC2WaveSawtooth = OSC2WaveSquare = OSC2WaveTriangle = false;
			OSC3WaveNoise = OSC3WaveSawtooth = OSC3WaveSquare = OSC3WaveTriangle = false;

			OSC1Filter = OSC2Filter = OSC3Filter = false;
			FilterBP = FilterHP = FilterLP = false;
			Resonance = 0;
			Cutoff = 0;
			OSC1Pulse = OSC2Pulse = OSC3Pulse = 0;
			OSC1Frequence = OSC2Frequence = OSC3Frequence = 0;
			Volume = 0;
		}

		private void refreshOscBuffer()
		{
			// The old trace is cleared first, so an empty buffer leaves a blank polygon.
			OSCPolygon.Points.Clear();
			// The sentinels start inverted so that the first sample sets both min and max.
			int min = short.MaxValue;
			int max = short.MinValue;
			short[] data = m_audioSID.getOscilatorBuffer();
			// Without this exit, max - min of the untouched sentinels would be -65535.
			if (data.Length == 0)
			{
				progressbarDynamic.Value=0;
				return;
			}
			double x = 0;
			foreach (var y in data)
			{
				// Maps a sample in -32768..32767 to a y of 0 to just under 256, with silence (0)
				// at 128, and spaces the points 2 units apart.
				OSCPolygon.Points.Add(new Point(x, (double)y / 256 + 128));
				x += 2;
				if (y > max)
				{
					max = y;
				}
				if (y < min)
				{
					min = y;
				}
			}
			// Peak-to-peak span, 0 to 65535: samples from -20000 to 25000 give 45000, shown
			// orange; below 40000 is green, and 55000 or more is red.
			int dynamic = max - min;
			progressbarDynamic.Value = dynamic;
			if (dynamic < 40000)
			{
				progressbarDynamic.Foreground= Brushes.Green;
			}
			else
				if (dynamic < 55000)
				{
					progressbarDynamic.Foreground = Brushes.Orange;
			}
			else
			{
				progressbarDynamic.Foreground= Brushes.Red;
			}
		}
		private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
		{
			refreshOscBuffer();
		}
		delegate void VoidDelegate();
		private void m_refreshTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Elapsed runs off the UI thread and WPF controls may only be touched on their own
			// thread, so the refresh is invoked synchronously through the window's Dispatcher.
			Dispatcher.Invoke(new VoidDelegate(refreshOscBuffer));
		}

		private void checkboxAutoRefresh_Checked(object sender, RoutedEventArgs e)
		{
			m_refreshTimer.Enabled = true;
		}

		private void checkboxAutoRefresh_Unchecked(object sender, RoutedEventArgs e)
		{
			m_refreshTimer.Enabled = false;
		}
	}
}
