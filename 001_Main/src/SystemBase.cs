/*
 * Wraps an EmulationSystem for scripts: CPU registers and flags, bus-level memory reads and
 * writes, execution and memory breakpoints, names and comments for addresses, per-module trace
 * levels, and run control (reset, step, run, pause). Most members forward one-to-one to the system
 * object. The trace modules are collected once in the constructor into a name-keyed dictionary, so
 * modules the system exposes later are not reachable by name. Snippet templates list C64, Drive8
 * and Drive9, so GetCodes expands each one into three examples. System1541 derives from this
 * class, passing its DiscDrive as the system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using YACERuntime;
using System.CodeDom.Compiler;

namespace YACEAutomation
{
    /// <summary>
    /// System Object: Base for the "C64" and other emulated systems
    /// </summary>
    [Serializable()]
    public class SystemBase : MarshalByRefObject
    {
        /// <summary>
        /// The emulated machine every member forwards to; set only in the constructor.
        /// </summary>
        [NonSerialized]
        private EmulationSystem m_system = null;

        /// <summary>
        /// Trace modules by name, filled once in the constructor. The setters below change the
        /// Level on these shared TraceModule objects, so the change reaches the system itself.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, TraceModule> m_traceModules = new Dictionary<string, TraceModule>();

        /// <summary>
        /// Asks the system for its trace modules straight away, so a null system throws here.
        /// Modules whose name is null or empty are skipped, and for a repeated name the first
        /// module wins. For example, modules named SID, VIC, SID and "" give the keys SID and VIC.
        /// </summary>
        public SystemBase(EmulationSystem system)
        {
            m_system = system;

            // get all logging modules/topics
            List<TraceModule> modules = m_system.getTraceModules();
            foreach (TraceModule module in modules)
            {
                if (!String.IsNullOrEmpty(module.Name) && !m_traceModules.ContainsKey(module.Name))
                    m_traceModules.Add(module.Name, module);
            }
        }

        [ScriptElement("Get the available trace module names")]
        [ScriptElementCode("string[] modules = {0}.getTraceModules();", "C64|Drive8|Drive9")]
        public string[] getTraceModules()
        {
            // Returns a new array, so callers cannot change the dictionary through it. The order
            // follows dictionary enumeration and is not sorted.
            return m_traceModules.Keys.ToArray<string>();
        }

        [ScriptElement("Sets the 'Debug' level for the given module")]
        [ScriptElementCode("{0}.setTraceLevelDebug(\"SID\");", "C64|Drive8|Drive9")]
        [ScriptElementParam("moduleName", "Name of the module (see getTraceModules())")]
        [ScriptElementRemark("This is the highest level and degrades the performance")]
        public bool setTraceLevelDebug(string moduleName)
        {
            // The lookup uses the default case-sensitive string comparison, so "sid" does not
            // match "SID" and the method returns false. A null moduleName makes ContainsKey throw
            // an ArgumentNullException.
            if (m_traceModules.ContainsKey(moduleName))
                m_traceModules[moduleName].Level = TraceModule.TraceModuleLevel.Debug;
            else
                return false;

            return true;
        }

        [ScriptElement("Sets the 'Error' level for the given module")]
        [ScriptElementCode("{0}.setTraceLevelError(\"SID\");", "C64|Drive8|Drive9")]
        [ScriptElementParam("moduleName", "Name of the module (see getTraceModules())")]
        public bool setTraceLevelError(string moduleName)
        {
            // Same lookup and return rule as setTraceLevelDebug; only the assigned level differs.
            if (m_traceModules.ContainsKey(moduleName))
                m_traceModules[moduleName].Level = TraceModule.TraceModuleLevel.Error;
            else
                return false;

            return true;
        }

        [ScriptElement("Sets the 'Warning' level for the given module")]
        [ScriptElementCode("{0}.setTraceLevelWarning(\"SID\");", "C64|Drive8|Drive9")]
        [ScriptElementParam("moduleName", "Name of the module (see getTraceModules())")]
        public bool setTraceLevelWarning(string moduleName)
        {
            // Same pattern, setting Warning.
            if (m_traceModules.ContainsKey(moduleName))
                m_traceModules[moduleName].Level = TraceModule.TraceModuleLevel.Warning;
            else
                return false;

            return true;
        }

        [ScriptElement("Sets the 'Info' level for the given module")]
        [ScriptElementCode("{0}.setTraceLevelInfo(\"SID\");", "C64|Drive8|Drive9")]
        [ScriptElementParam("moduleName", "Name of the module (see getTraceModules())")]
        public bool setTraceLevelInfo(string moduleName)
        {
            // Same pattern, setting Info.
            if (m_traceModules.ContainsKey(moduleName))
                m_traceModules[moduleName].Level = TraceModule.TraceModuleLevel.Info;
            else
                return false;

            return true;
        }

        [ScriptElement("Sets the 'Verbose' level for the given module")]
        [ScriptElementCode("{0}.setTraceLevelVerbose(\"SID\");", "C64|Drive8|Drive9")]
        [ScriptElementParam("moduleName", "Name of the module (see getTraceModules())")]
        public bool setTraceLevelVerbose(string moduleName)
        {
            // Same pattern, setting Verbose.
            if (m_traceModules.ContainsKey(moduleName))
                m_traceModules[moduleName].Level = TraceModule.TraceModuleLevel.Verbose;
            else
                return false;

            return true;
        }

        [ScriptElement("Get the programcounter")]
        [ScriptElementCode("int address = {0}.RegisterPC;", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.RegisterPC == 0x0000)\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public int RegisterPC
        {
            // Every register and flag getter calls getRegistersCPU() again, and nothing is cached
            // between reads. PC is returned as an int without masking.
            get { return m_system.getRegistersCPU().RegPC; }
         }

        [ScriptElement("Get the stackpointer")]
        [ScriptElementCode("byte sp = {0}.RegisterSP;", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.RegisterSP == 0x00)\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public byte RegisterSP
        {
            // Masking to the low 8 bits before the cast means a wider value can never overflow,
            // even in a checked context. For example, 0x1FD becomes 0xFD.
            get { return (byte)(m_system.getRegistersCPU().RegSP & 0xff); }
        }

        [ScriptElement("Get the accumulator")]
        [ScriptElementCode("byte accu = {0}.RegisterA;", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.RegisterA == 0x00)\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public byte RegisterA
        {
            // Same low-byte masking as RegisterSP.
            get { return (byte)(m_system.getRegistersCPU().RegA & 0xff); }
        }

        [ScriptElement("Get the index X register")]
        [ScriptElementCode("byte regX = {0}.RegisterX;", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.RegisterX == 0x00)\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public byte RegisterX
        {
            // Same low-byte masking as RegisterSP.
            get { return (byte)(m_system.getRegistersCPU().RegX & 0xff); }
        }

        [ScriptElement("Get the index Y register")]
        [ScriptElementCode("byte regY = {0}.RegisterY;", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.RegisterY == 0x00)\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public byte RegisterY
        {
            // Same low-byte masking as RegisterSP.
            get { return  (byte)(m_system.getRegistersCPU().RegY & 0xff); }
        }

        [ScriptElement("Get the Zero flag")]
        [ScriptElementCode("bool flagZ = {0}.FlagZ;", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.FlagZ == true)\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public bool FlagZ
        {
            // Flags are returned as the register object reports them, with no conversion.
            get { return m_system.getRegistersCPU().FlagZ; }
        }

        [ScriptElement("Get the Negative flag")]
        [ScriptElementCode("bool flagN = {0}.FlagN;", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.FlagN == true)\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public bool FlagN
        {
            get { return m_system.getRegistersCPU().FlagN; }
        }

        [ScriptElement("Get the oVerflow flag")]
        [ScriptElementCode("bool flagV = {0}.FlagV;", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.FlagV == true)\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public bool FlagV
        {
            get { return m_system.getRegistersCPU().FlagV; }
        }

        [ScriptElement("Get the Interrupt flag")]
        [ScriptElementCode("bool flagI = {0}.FlagI;", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.FlagI == true)\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public bool FlagI
        {
            get { return m_system.getRegistersCPU().FlagI; }
        }

        [ScriptElement("Get the Decimal flag")]
        [ScriptElementCode("bool flagD = {0}.FlagD;", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.FlagD == true)\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public bool FlagD
        {
            get { return m_system.getRegistersCPU().FlagD; }
        }

        [ScriptElement("Get the Carry flag")]
        [ScriptElementCode("bool flagC = {0}.FlagC;", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.FlagC == true)\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public bool FlagC
        {
            get { return m_system.getRegistersCPU().FlagC; }
        }

        [ScriptElement("Get the Break flag")]
        [ScriptElementCode("bool flagB = {0}.FlagB;", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.FlagB == true)\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public bool FlagB
        {
            get { return m_system.getRegistersCPU().FlagB; }
        }

        [ScriptElement("Sets a breakpoint at the specified address")]
        [ScriptElementCode("{0}.setBreakpoint(0xEA81);", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        public void setBreakpoint(int address)
        {
            // Setting and clearing share one system call and differ only in the boolean. The
            // address is not range-checked here.
            m_system.setBreakpoint(address, true);
        }

        [ScriptElement("Clears a breakpoint at the specified address")]
        [ScriptElementCode("{0}.clearBreakpoint(0xEA81);", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        public void clearBreakpoint(int address)
        {
            // Passing false removes the breakpoint that setBreakpoint added at the same address.
            m_system.setBreakpoint(address, false);
        }

        [ScriptElement("Check if a breakpoint is set at the specified address")]
        [ScriptElementCode("bool isBreakpointSet = {0}.getBreakpoint(0xEA81);", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        [ScriptElementCode("if ({0}.getBreakpoint(0xEA81))\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public bool getBreakpoint(int address)
        {
            // Queries the system directly, so it reflects breakpoints however they were set.
            return m_system.getBreakpoint(address);
        }

        [ScriptElement("Sets a name for an address")]
        [ScriptElementCode("{0}.setOperationAddressName(0xEA81, \"IRQ\");", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        [ScriptElementParam("name", "Name that will be logged in a trace and a disassembly, when the CPU operates on the address")]
        public void setOperationAddressName(int address, string name)
        {
            // Stores the name in the system, where getOperationAddressName reads it back.
            m_system.setOperationAddressName(address, name);
        }

        [ScriptElement("Gets the name of an address")]
        [ScriptElementCode("string name = {0}.getOperationAddressName(0xEA81);", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        public string getOperationAddressName(int address)
        {
            // Returns whatever the system holds for the address, without any conversion.
            return m_system.getOperationAddressName(address);
        }

        [ScriptElement("Sets a comment for an address")]
        [ScriptElementCode("{0}.setOperationAddressComment(0xEA81, \"IRQ Routine\");", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        [ScriptElementParam("comment", "Comment that will be logged in a trace and a disassembly, when the address is accessed")]
        public void setOperationAddressComment(int address, string comment)
        {
            // The script-facing name setOperationAddressComment maps onto the system's
            // setAddressComment.
            m_system.setAddressComment(address, comment);
        }

        [ScriptElement("Sets a comment for an address")]
        [ScriptElementCode("string comment = {0}.getOperationAddressComment(0xEA81);", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        public string getOperationAddressComment(int address)
        {
            // Reads back the comment stored by setOperationAddressComment through the system's
            // getAddressComment.
            return m_system.getAddressComment(address);
        }

        [ScriptElement("Reads the content of the memory or device")]
        [ScriptElementCode("byte data = {0}.readMemory(0x0000);", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        [ScriptElementRemark("The byte is read from the memory according to the current memory configuration. This means that the functions reads the memory as if the CPU would read it from the bus.")]
        public byte readMemory(int address)
        {
            // The system's value is masked to its low 8 bits before the cast, the same way the
            // register getters handle theirs.
            return (byte)(m_system.readMemory(address) & 0xff);
        }

        [ScriptElement("Writes a byte to the memory or device")]
        [ScriptElementCode("{0}.writeMemory(0x0000, 0x00);", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        [ScriptElementParam("value", "0-255")]
        [ScriptElementRemark("The byte is written into memory according to the current memory configuration. This means that the functions writes the memory as if the CPU would write it to the bus.")]
        public void writeMemory(int address, byte value)
        {
            // The byte goes to the system unchanged; the address is not range-checked here.
            m_system.writeMemory(address, value);
        }

        [ScriptElement("Sets a breakpoint for a read operation to the data bus")]
        [ScriptElementCode("{0}.setMemoryReadBreakpoint(0x0000);", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        public void setMemoryReadBreakpoint(int address)
        {
            // Read breakpoints use their own system call, separate from the execution breakpoints
            // set by setBreakpoint.
            m_system.setMemoryReadBreakpoint(address, true);
        }

        [ScriptElement("Clears a breakpoint for a read operation to the data bus")]
        [ScriptElementCode("{0}.clearMemoryReadBreakpoint(0x0000);", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        public void clearMemoryReadBreakpoint(int address)
        {
            // Clears the read breakpoint by passing false to the same call.
            m_system.setMemoryReadBreakpoint(address, false);
        }

        [ScriptElement("Checks if a breakpoint is set for a read operation to the data bus")]
        [ScriptElementCode("bool breakpointSet = {0}.getMemoryReadBreakpoint(0x0000);", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.getMemoryReadBreakpoint(0x0000))\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        public bool getMemoryReadBreakpoint(int address)
        {
            // Reports only read breakpoints; write breakpoints are queried separately.
            return m_system.getMemoryReadBreakpoint(address);
        }

        [ScriptElement("Sets a breakpoint for a write operation to the data bus")]
        [ScriptElementCode("{0}.setMemoryWriteBreakpoint(0x0000);", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        public void setMemoryWriteBreakpoint(int address)
        {
            // Write breakpoints form a third, independent set next to execution and read
            // breakpoints.
            m_system.setMemoryWriteBreakpoint(address, true);
        }

        [ScriptElement("Clears a breakpoint for a write operation to the data bus")]
        [ScriptElementCode("{0}.clearMemoryWriteBreakpoint(0x0000);", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        public void clearMemoryWriteBreakpoint(int address)
        {
            // Clears the write breakpoint by passing false to the same call.
            m_system.setMemoryWriteBreakpoint(address, false);
        }

        [ScriptElement("Checks if a breakpoint is set for a write operation to the data bus")]
        [ScriptElementCode("bool breakpointSet = {0}.getMemoryWriteBreakpoint(0x0000);", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.getMemoryWriteBreakpoint(0x0000))\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        [ScriptElementParam("address", "0-65535")]
        public bool getMemoryWriteBreakpoint(int address)
        {
            // Reports only write breakpoints.
            return m_system.getMemoryWriteBreakpoint(address);
        }

        [ScriptElement("Trigger a reset")]
        [ScriptElementCode("{0}.reset();", "C64|Drive8|Drive9")]
        public void reset()
        {
            // Forwarded directly; the reset behaviour itself lives in the system.
            m_system.reset();
        }

        [ScriptElement("Performs a single assembler step, when a breakpoint was reached")]
        [ScriptElementCode("{0}.step();", "C64|Drive8|Drive9")]
        public void step()
        {
            // Forwards to the system's single-step call.
            m_system.step();
        }

        [ScriptElement("Continues running, when a breakpoint was reached")]
        [ScriptElementCode("{0}.run();", "C64|Drive8|Drive9")]
        public void run()
        {
            // Forwards to the system's run call.
            m_system.run();
        }

        [ScriptElement("Stops running, like when a breakpoint was reached")]
        [ScriptElementCode("{0}.pause();", "C64|Drive8|Drive9")]
        public void pause()
        {
            // Forwards to the system's pause call.
            m_system.pause();
        }

        [ScriptElement("Checks, if the system is currently paused (a breakpoint was reached)")]
        [ScriptElementCode("bool isPaused = {0}.Paused;", "C64|Drive8|Drive9")]
        [ScriptElementCode("if ({0}.Paused)\\n\\t{{\\n\\t}}", "C64|Drive8|Drive9")]
        public bool Paused
        {
            // Paused is reported from the system's single-step state, so "paused" and "single-step
            // mode" are the same condition here.
            get { return m_system.isSingleStep(); }
        }
    }
}
