/*
 * Read-only record of one trace event: level, system and module names, cycle, opcode pointer and
 * message, all set once in the constructor.
 */
using YACERuntime;
namespace TalvaTec
{
	public class TraceData
	{
		private sbyte m_level;
		private string m_systemName;
		private string m_moduleName;
		private int m_cycle;
		private int m_opCodePointer;
		private string m_message;
		/// <summary>
		/// Formats as "System-Module Message", leaving out level, cycle and pointer.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}-{1} {2}",this.System,Module,Message);
		}
		public TraceData(sbyte level, string systemName, string moduleName, int cycle, int opCodePointer, string message)
		{
			m_level = level;
			m_systemName = systemName;
			m_moduleName = moduleName;
			m_cycle = cycle;
			m_opCodePointer = opCodePointer;
			m_message = message;
		}
		public sbyte Level
		{
			get
			{
				return m_level;
			}
		}
		/// <summary>
		/// The same level cast to the TraceLevel enum; a value with no matching member keeps its
		/// number.
		/// </summary>
		public YACEEffects.Debugging.TraceLevel LevelName
		{
			get
			{
				return (YACEEffects.Debugging.TraceLevel)m_level;
			}
		}
		public string System
		{
			get
			{
				return m_systemName;
			}
		}
		public string Module
		{
			get
			{
				return m_moduleName;
			}
		}
		public int Cycle
		{
			get
			{
				return m_cycle;
			}
		}
		public int OpCodePointer
		{
			get
			{
				return m_opCodePointer;
			}
		}
		public string Message
		{
			get
			{
				return m_message;
			}
		}
	}

}
