using System;
using YACERuntime;


namespace YACEAutomation
{
	/// <summary>
	/// Emulator class
	/// </summary>
	[ScriptElement("Emulator"), Serializable]
	public class SystemGlobal : MarshalByRefObject
	{
		/// <summary>
		/// Global constructor
		/// </summary>
		/// <param name="clock">Clock instance</param>
		/// <param name="computer">Computer instance</param>
		/// <param name="discDrives">DiscDrive instance</param>
		public SystemGlobal(Clock clock, Computer computer, DiscDrive [] discDrives)
		{
			m_clock = clock;
			m_computer = computer;
			m_discDrives = discDrives;
		}

		/// <summary>
		/// Speed/Timing of machine
		/// </summary>
		[ScriptElementCode("Global.NTSC = true;")]
		[ScriptElementCode("if (Global.NTSC)\\n\\t{{\\n\\t}}")]
		[ScriptElementCode("bool isNTSC = Global.NTSC;")]
		[ScriptElement("Set NTSC timing")]
		public bool NTSC
		{
			get { return m_clock.isNTSC(); }
			set { m_clock.setNTSC(m_computer, m_discDrives, value); }
		}

		/// <summary>
		/// Global speed that affects realtime factor, defaults to normal speed
		/// </summary>
		[ScriptElementCode("Global.Speed = Speed.Normal;")]
		[ScriptElement("Sets the emulators speed")]
		[ScriptElementRemark("Possible values are Speed.Normal, Maximum, Half, Quarter, Tens")]
		public Speed Speed
		{
			set
			{
				// Maximum is a fixed factor of 10, not unlimited speed. Values without a case
				// leave the speed unchanged, and there is no getter to read it back.
				switch (value)
				{
					case Speed.Normal:
						m_clock.setSpeed(1);
						break;
					case Speed.Maximum:
						m_clock.setSpeed(10);
						break;
					case Speed.Half:
						m_clock.setSpeed(0.5f);
						break;
					case Speed.Quarter:
						m_clock.setSpeed(0.25f);
						break;
					case Speed.Tens:
						m_clock.setSpeed(0.1f);
						break;
				}
			}
		}

		/// <summary>
		/// Current cycle index - 1/1000000 sec
		/// </summary>
		[ScriptElementCode("uint cycle = Global.Cycle;")]
		[ScriptElementCode("if (Global.Cycle > 10000000)\\n\\t{{\\n\\t}}")]
		[ScriptElement("Current cycle time index (full cycle)")]
		public uint Cycle
		{
			get { return m_clock.getCurrentCycle(); }
		}

		/// <summary>
		/// Breakpoint at next half cycle
		/// </summary>
		[ScriptElementCode("Global.BreakCycle = Global.Cycle + 1000000;")]
		[ScriptElementCode("Global.BreakCycle = 10000000;")]
		[ScriptElement("Sets a breakpoint for a specific cycle time index")]
		[ScriptElementRemark("One cycle is about 1 micro second (depending on PAL or NTSC)")]
		public uint BreakCycle
		{
			set
			{
				// With one cycle near 1 µs, Cycle + 1000000 is about one second ahead; uint
				// addition wraps silently past uint.MaxValue in the default unchecked context.
				m_clock.setBreakCycle(value);
			}
		}

		/// <summary>
		/// These are skipped on serialization; a serialized copy instead of a remoting proxy would
		/// hold nulls and throw on any member.
		/// </summary>
		[NonSerialized]
		private Clock m_clock;
		[NonSerialized]
		private Computer m_computer;
		[NonSerialized]
		private DiscDrive[] m_discDrives;
	}
}
