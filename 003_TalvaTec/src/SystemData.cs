/*
 * Holds bindable per-system state for a debugger view. It owns a 6502 disassembler whose entry
 * events fill both DisassemblyLines and an address index. It tracks the selected line as a
 * dependency property and keeps the current and previous CPU register snapshots. Disassemble, and
 * the disassembler's start and clear events, all empty both collections together before new lines
 * arrive.
 */
using YACERuntime;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace TalvaTec
{
	public class SystemData:NamedDependencyObject
	{
		public SystemData(string name,EmulationSystem system):base(name)
		{
			AutoDisassembly=true;
			this.System=system;
			m_disassembler=new MOS6502Disassembler(system);
			m_disassembler.OnEntry+=new MOS6502Disassembler.DisassemblyEventHandler(m_disassembler_OnEntry);
			m_disassembler.OnDone+=new EventHandler(m_disassembler_OnDone);
			m_disassembler.OnStart+=new EventHandler(m_disassembler_OnStart);
			m_disassembler.OnClear+=new EventHandler(m_disassembler_OnClear);
			DisassemblyLines=new ObservableCollection<MOS6502Disassembly>();
		}

		void m_disassembler_OnClear(object sender, EventArgs e)
		{
			ClearDisassembly();
		}

		void m_disassembler_OnStart(object sender, EventArgs e)
		{
			ClearDisassembly();
		}


		void m_disassembler_OnDone(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Adds to both the list and the address index; a second entry for the same address would
		/// make Dictionary.Add throw.
		/// </summary>
		void m_disassembler_OnEntry(object sender, int line, MOS6502Disassembly disassembly)
		{
			DisassemblyLines.Add(disassembly);
			m_addressToLine.Add(disassembly.Address,disassembly);
		}
		/// <summary>
		/// Selects the known line for address; otherwise, with AutoDisassembly on, starts a fresh
		/// disassembly from there up to 0xffff, and Disassemble's own start-address lookup does the
		/// selecting.
		/// </summary>
		public void SelectAddress(int address)
		{
			if(!m_addressToLine.ContainsKey(address))
			{
				// This address wasn't in the disassembly, so disassemble it
				// guessing how many bytes need to be disassembled
				if(AutoDisassembly)
				{
					Disassemble(address,0xffff,null);
				}
				return;
			}
			SelectedDisassembly=m_addressToLine[address];
		}

		public bool AutoDisassembly {get;set;}

		public MOS6502Disassembly SelectedDisassembly
		{
			get {return (MOS6502Disassembly)GetValue(SelectedDisassemblyProperty);}
			set {SetValue(SelectedDisassemblyProperty,value);}
		}
		/// <summary>
		/// Registered as a dependency property so that bound views follow the selection.
		/// </summary>
		public static readonly DependencyProperty SelectedDisassemblyProperty=DependencyProperty.Register("SelectedDisassembly",typeof(MOS6502Disassembly),typeof(SystemData));

		public EmulationSystem System {get; private set;}
		// disassembly collection
		public ObservableCollection<MOS6502Disassembly> DisassemblyLines { get; private set; }
		protected MOS6502Disassembler Disassembler { get { return m_disassembler; } }
		// clear the currently disassembled code 
		internal void ClearDisassembly()
		{
			DisassemblyLines.Clear();
			m_addressToLine.Clear();
		}
		// Add additional disassembly to the collection
		public void Disassemble(int startAddress,int endAddress	 ,string disassemblyFile)
		{
			// Is we are a new disassembly
			ClearDisassembly();
			// Lines arrive through OnEntry during this call; the start address is looked up
			// afterwards and is left unselected if it produced no line.
			m_disassembler.disassemble(startAddress,endAddress, disassemblyFile);
			if (m_addressToLine.ContainsKey(startAddress))
			{
				SelectedDisassembly=this.m_addressToLine[startAddress];
			}
		}
		/// <summary>
		/// The first call leaves PrevRegisters null; later calls move the last snapshot there
		/// before storing the new one, raising a change notice for each.
		/// </summary>
		public void SetCurrentRegisters(CPURegisters cpuRegisters)
		{
			if (m_cpuRegisters != null)
			{
				m_cpuRegistersPrev = m_cpuRegisters.CreateCopy();
				NotifyChange("PrevRegisters");
					
			}
			m_cpuRegisters = cpuRegisters.CreateCopy();
			NotifyChange("Registers");
		}
		public CPURegisters Registers { get { return m_cpuRegisters; } }
		public CPURegisters PrevRegisters { get { return m_cpuRegistersPrev; } }
		private MOS6502Disassembler m_disassembler;
		private CPURegisters m_cpuRegisters;
		private CPURegisters m_cpuRegistersPrev;
	/// <summary>
	/// Address-to-line index used by SelectAddress and Disassemble.
	/// </summary>
	private Dictionary<int,MOS6502Disassembly> m_addressToLine = new Dictionary<int, MOS6502Disassembly>();

	}

}
