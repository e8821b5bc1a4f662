/*
 * Hosts the emulator's main WPF window. It builds the emulated computer, two disc drives and their
 * shared clock, wires toolbar GUICommands to handlers, and writes nearly every user setting to an
 * INI-style Configuration the moment it changes. Startup runs in two stages: Window_Initialized
 * creates the configuration, the ROM-checked emulation objects and the render window, then
 * Window_Loaded starts the machines, restores saved settings, opens input and MIDI devices and
 * starts the clock. Every dependency-property change passes through OnPropertyChanged, while
 * emulator callbacks arrive through ICallback and are queued to the dispatcher. Closing takes two
 * passes: Window_Closing cancels the first close, tears down on a worker thread, then closes
 * again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Win32;
using YACERuntime;
using YACEAutomation;
using TalvaTec.Controls;
using TalvaTec.Properties;
using YACEEffects;
using System.ComponentModel;

namespace TalvaTec
{
  public partial class MainWindow : Window, YACERuntime.ICallback, YACEAutomation.ISystemAppCallback, INotifyPropertyChanged
  {
    /// <summary>
    /// Shell32 import together with the event and flag constants that go with it for announcing a
    /// change of file associations to the shell.
    /// </summary>
    [DllImport("shell32.dll", CharSet = CharSet.Auto)] 
    static extern void SHChangeNotify(long wEventId, uint uFlags, string dwItem1, IntPtr dwItem2);
    const long SHCNE_ASSOCCHANGED = 0x08000000L;
    const uint SHCNF_IDLIST = 0x0000;

    /// <summary>
    /// Assigned first thing in the constructor to the instance being built, so it holds the most
    /// recently constructed window.
    /// </summary>
    public static MainWindow This
    {
      get;
      private set;
    }

    /// <summary>
    /// One shell context-menu verb for RegisterClass. Name becomes the key under shell, Description
    /// becomes that key's default value (the menu text), and Parameter holds the switches placed
    /// between the executable path and the quoted file placeholder.
    /// </summary>
    private class ShellCommand
    {
      public ShellCommand(String name, string description, string parameter)
      {
        this.Name = name;
        this.Description = description;
        this.Parameter = parameter;
      }
      public string Name
      {
        get;
        private set;
      }
      public object Description
      {
        get;
        private set;
      }
      public string Parameter
      {
        get;
        private set;
      }
    }

    /// <summary>
    /// Builds everything that needs neither the configuration nor the emulator: file associations,
    /// the Systems collection, every GUICommand with its handlers and icon, and the trace level
    /// list, then loads the XAML. m_config and the emulation objects only exist after
    /// Window_Initialized, so handlers wired here must not run before then.
    /// </summary>
    public MainWindow()
    {
      This = this;

      int applicationParameterCount = App.Parameters.Length;

      try
      {
        // Registers file types for the running executable's path. Any failure, such as a refused
        // registry write, is swallowed so the window still opens.
        createFileExtAssociation(Process.GetCurrentProcess().MainModule.FileName);
      }
      catch (Exception)
      {

      }

      // Filled in Window_Initialized with the computer, drive 8 and drive 9 in that order. Entry 0
      // becomes the default control and protocol selection.
      Systems = new ObservableCollection<SystemData>();

      // Each GUICommand gets a label, a tooltip, an execute handler and a can-execute handler. A
      // can-execute handler disables the command by calling SetCannnotExecute with a reason text,
      // and the handlers with empty bodies never do. After state read by a can-execute handler
      // changes, this class calls UpdateCommand on the affected commands.
      CommandOpen = new GUICommand(Properties.Resources.Open, Properties.Resources.LoadDiscProgramStateTooltip);
      CommandOpen.OnExecute += ExecuteLoad;
      CommandOpen.OnCanExecute += CanExecuteLoad;
      CommandOpen.SetIcon("/TalvaTec;component/Resources/Cancel25.png");

      // Browsing hands navigation to the file-select manager. Files picked there come back through
      // m_fileSelectManager_OnLoad rather than through this command.
      CommandBrowse = new GUICommand("Browse...", "Load a disc, program or state");
      CommandBrowse.OnExecute += ExecuteBrowse;
      CommandBrowse.OnCanExecute += CanExecuteBrowse;
      CommandBrowse.SetIcon("/TalvaTec;component/Resources/Domain25.png");

      // Disc save and state save share the SaveAs label and differ only in tooltip and handler.
      // The first writes the target drive's disc as G64; the second writes a full emulator state
      // file.
      CommandSave = new GUICommand(Properties.Resources.SaveAs, Properties.Resources.SaveDisc);
      CommandSave.OnExecute += ExecuteSave;
      CommandSave.OnCanExecute += CanExecuteSave;
      CommandSave.SetIcon("/TalvaTec;component/Resources/Cancel25.png");

      CommandSaveState = new GUICommand(Properties.Resources.SaveAs, Properties.Resources.SaveState);
      CommandSaveState.OnExecute += ExecuteSaveState;
      CommandSaveState.OnCanExecute += CanExecuteSaveState;
      CommandSaveState.SetIcon("/TalvaTec;component/Resources/FileTransferDownload.png");

      CommandReset = new GUICommand(Properties.Resources.Reset, Properties.Resources.ResetSystem);
      CommandReset.OnExecute += ExecuteResetComputer;
      CommandReset.OnCanExecute += CanExecuteResetComputer;
      CommandReset.SetIcon("/TalvaTec;component/Resources/Cancel25.png");

      // Continue, Pause and Step are enabled according to isSingleStep on the selected control
      // system. UpdateRunStates refreshes them together.
      CommandContinue = new GUICommand(Properties.Resources.Continue, Properties.Resources.ContinueTooltip);
      CommandContinue.OnExecute += ExecuteContinue;
      CommandContinue.OnCanExecute += CanExecuteContinue;
      CommandContinue.SetIcon("/TalvaTec;component/Resources/Play25.png");

      CommandPause = new GUICommand(Properties.Resources.Pause, Properties.Resources.PauseTooltip);
      CommandPause.OnExecute += ExecutePause;
      CommandPause.OnCanExecute += CanExecutePause;
      CommandPause.SetIcon("/TalvaTec;component/Resources/Pause25.png");

      CommandStep = new GUICommand(Properties.Resources.Step, Properties.Resources.StepTooltip);
      CommandStep.OnExecute += ExecuteStep;
      CommandStep.OnCanExecute += CanExecuteStep;
      CommandStep.SetIcon("/TalvaTec;component/Resources/End25.png");

      // The Disassembler and Trace commands only toggle ViewDisassembler and ViewLogger. Creating,
      // showing and hiding the windows happens in OnPropertyChanged.
      CommandDisassembler = new GUICommand("Disassembler", "Open Disassembler");
      CommandDisassembler.OnExecute += CommandDisassembler_OnExecute;
      CommandDisassembler.OnCanExecute += CommandDisassembler_OnCanExecute;
     
      CommandSendText = new GUICommand("Command", Properties.Resources.SendCommandTooltip);
      CommandSendText.OnExecute += CommandSendText_OnExecute;
      CommandSendText.OnCanExecute += CommandSendText_OnCanExecute;

      CommandTrace = new GUICommand("Trace", Properties.Resources.ChangeTraceSettingsTooltip);
      CommandTrace.OnExecute += CommandTrace_OnExecute;
      CommandTrace.OnCanExecute += CommandTrace_OnCanExecute;

      // SID opens a modal window on the computer. VIC and the four view commands below switch the
      // render window's display mode and focus it.
      CommandSID = new GUICommand("SID", Properties.Resources.ControlSIDTooltip);
      CommandSID.OnExecute += CommandSID_OnExecute;
      CommandSID.OnCanExecute += CommandSID_OnCanExecute;
      
      CommandVIC = new GUICommand("VIC", Properties.Resources.ViewVICTooltip);
      CommandVIC.OnExecute += CommandVIC_OnExecute;
      CommandVIC.OnCanExecute += CommandVIC_OnCanExecute;
      

      CommandViewModel2D = new GUICommand("ViewModel2D", Properties.Resources.ViewModel2DTooltip);
      CommandViewModel2D.OnExecute += CommandViewModel2D_OnExecute;
      CommandViewModel2D.OnCanExecute += CommandViewModel2D_OnCanExecute;

      CommandViewScreen2D = new GUICommand("ViewScreen2D", Properties.Resources.ViewScreen2DTooltip);
      CommandViewScreen2D.OnExecute += CommandViewScreen2D_OnExecute;
      CommandViewScreen2D.OnCanExecute += CommandViewScreen2D_OnCanExecute;

      CommandViewScreen3D = new GUICommand("ViewScreen3D", Properties.Resources.ViewScreen3DTooltip);
      CommandViewScreen3D.OnExecute += CommandViewScreen3D_OnExecute;
      CommandViewScreen3D.OnCanExecute += CommandViewScreen3D_OnCanExecute;

      CommandViewScreen3DEdit = new GUICommand("ViewScreen3DEdit", Properties.Resources.ViewScreen3DEditTooltip);
      CommandViewScreen3DEdit.OnExecute += CommandViewScreen3DEdit_OnExecute;
      CommandViewScreen3DEdit.OnCanExecute += CommandViewScreen3DEdit_OnCanExecute;

      CommandConsole = new GUICommand("Console", Properties.Resources.OpenConsoleTooltip);
      CommandConsole.OnExecute += CommandConsole_OnExecute;
      CommandConsole.OnCanExecute += CommandConsole_OnCanExecute;

      CommandScript = new GUICommand("Script", Properties.Resources.ActivateScriptTooltip);
      CommandScript.OnExecute += CommandScript_OnExecute;
      CommandScript.OnCanExecute += CommandScript_OnCanExecute;

      CommandScriptEdit = new GUICommand("Edit script", Properties.Resources.EditScriptTooltip);
      CommandScriptEdit.OnExecute += CommandScriptEdit_OnExecute;
      CommandScriptEdit.OnCanExecute += CommandScriptEdit_OnCanExecute;

      CommandScriptRemove = new GUICommand("Remove", Properties.Resources.UnloadScriptTooltip);
      CommandScriptRemove.OnExecute += CommandScriptRemove_OnExecute;
      CommandScriptRemove.OnCanExecute += CommandScriptRemove_OnCanExecute;

      // The recording commands depend on m_window3D.IsEncoding, which changes inside a worker
      // task. startCapture and stopCapture therefore post UpdateRunStates back to the dispatcher
      // when their task ends.
      CommandCaptureStart = new GUICommand("Record...", Properties.Resources.CaptureAsTooltip);
      CommandCaptureStart.OnExecute += CommandCaptureStart_OnExecute;
      CommandCaptureStart.OnCanExecute += CommandCaptureStart_OnCanExecute;

      CommandCaptureStartQuick = new GUICommand("Record", Properties.Resources.CaptureTooltip);
      CommandCaptureStartQuick.OnExecute += CommandCaptureStartQuick_OnExecute;
      CommandCaptureStartQuick.OnCanExecute += CommandCaptureStartQuick_OnCanExecute;

      CommandCaptureStop = new GUICommand("Stop", Properties.Resources.StopCaptureTooltip);
      CommandCaptureStop.OnExecute += CommandCaptureStop_OnExecute;
      CommandCaptureStop.OnCanExecute += CommandCaptureStop_OnCanExecute;

      CommandCaptureImage = new GUICommand("Image", Properties.Resources.CaptureScreenTooltip);
      CommandCaptureImage.OnExecute += CommandCaptureImage_OnExecute;
      CommandCaptureImage.OnCanExecute += CommandCaptureImage_OnCanExecute;

      // The eject and empty-disc commands take the drive number as a string command parameter,
      // such as "8" or "9", which GetDiskDrive resolves.
      CommandEjectCartridge = new GUICommand("Eject", Properties.Resources.EjectCartridgeTooltip);
      CommandEjectCartridge.OnExecute += CommandEjectCartridge_OnExecute;
      CommandEjectCartridge.OnCanExecute += CommandEjectCartridge_OnCanExecute;

      CommandEjectDisk = new GUICommand("Eject", Properties.Resources.EjectDiscTooltip);
      CommandEjectDisk.OnExecute += CommandEjectDisk_OnExecute;
      CommandEjectDisk.OnCanExecute += CommandEjectDisk_OnCanExecute;

      CommandEmptyDisk = new GUICommand("Empty", Properties.Resources.InsertEmptyDiscTooltip);
      CommandEmptyDisk.OnExecute += CommandEmptyDisk_OnExecute;
      CommandEmptyDisk.OnCanExecute += CommandEmptyDisk_OnCanExecute;

      CommandConfigurations = new GUICommand("Configurations", Properties.Resources.ConfigureTooltip);
      CommandConfigurations.OnExecute += CommandConfigurations_OnExecute;
      CommandConfigurations.OnCanExecute += CommandConfigurations_OnCanExecute;

      // The preset commands stay disabled while no render window exists. OpenRenderWindow and
      // CloseRenderWindow refresh them.
      CommandLoadPreset3D = new GUICommand("Load preset 3D", Properties.Resources.LoadPreset3DTooltip);
      CommandLoadPreset3D.OnExecute += CommandLoadPreset3D_OnExecute;
      CommandLoadPreset3D.OnCanExecute += CommandLoadPreset3D_OnCanExecute;

      CommandSavePreset3D = new GUICommand("Save preset 3D", Properties.Resources.SavePreset3DTooltip);
      CommandSavePreset3D.OnExecute += CommandSavePreset3D_OnExecute;
      CommandSavePreset3D.OnCanExecute += CommandSavePreset3D_OnCanExecute;

      // TraceLevels returns the list held by its property metadata, so these six entries are
      // appended to that list in this fixed order: Off, Error, Debug, Info, Verbose, Warning.
      TraceModuleList = new ObservableCollection<TraceModule>();
      TraceLevels.Add(TraceModule.TraceModuleLevel.Off);
      TraceLevels.Add(TraceModule.TraceModuleLevel.Error);
      TraceLevels.Add(TraceModule.TraceModuleLevel.Debug);
      TraceLevels.Add(TraceModule.TraceModuleLevel.Info);
      TraceLevels.Add(TraceModule.TraceModuleLevel.Verbose);
      TraceLevels.Add(TraceModule.TraceModuleLevel.Warning);

      try
      {
        InitializeComponent();
      }
      catch (Exception)
      {

      }
    }

    /// <summary>
    /// Rebuilds the bound trace module list from the modules the given system reports. Clearing
    /// first keeps modules of a previously selected system out of the list.
    /// </summary>
    private void UpdateTraceModules(YACERuntime.EmulationSystem emulationSystem)
    {
      TraceModuleList.Clear();

      foreach (YACERuntime.TraceModule module in emulationSystem.getTraceModules())
      {
        TraceModuleList.Add(module);
      }
    }

    /// <summary>
    /// Single dispatch point for changes to this window's dependency properties. Each branch
    /// applies the new value to the emulator, a device or a child window, and most write it to the
    /// configuration and save at once, so the INI file follows the UI without a separate save step.
    /// WPF calls this only when a value actually changes, so assigning a property its current value
    /// runs no branch. Several branches assign other properties (the paired joystick, drive
    /// selection, MIDI mode, ServerActive), which re-enters this method for that property.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      // The base call keeps WPF's own change processing running before the custom branches.
      base.OnPropertyChanged(e);

      if (e.Property == DisassembleOnBreakProperty)
      {
        // DisassembleOnBreak is kept in the Logging context. As with every context here, it
        // reaches disk through the root configuration's save.
        m_configLog.writeBool("DisassembleOnBreak", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == SelectedSystemControlProperty)
      {
        // A new control target changes what Continue, Pause, Step and Reset allow, so their
        // enabled states are refreshed.
        UpdateRunStates();
      }
      else if (e.Property == SelectedSystemProtocolProperty)
      {
        // The protocol selection decides which system's trace modules are listed.
        UpdateTraceModules(this.SelectedSystemProtocol.System);
      }
      else if (e.Property == SelectedREUIndexProperty)
      {
        // The index maps to an REU size: 0→0, 1→256, 2→512, 3→1024. The size, not the index, is
        // stored as LastREU, and Window_Initialized maps it back. An index outside 0–3 sets size 0
        // without storing anything.
        switch ((int)e.NewValue)
        {
          case 0:
            m_computer.setREU(0);
            m_config.writeInt("LastREU", 0);
            break;
          case 1:
            m_computer.setREU(256);
            m_config.writeInt("LastREU", 256);
            break;
          case 2:
            m_computer.setREU(512);
            m_config.writeInt("LastREU", 512);
            break;
          case 3:
            m_computer.setREU(1024);
            m_config.writeInt("LastREU", 1024);
            break;
          default:
            m_computer.setREU(0);
            break;
        }
        m_config.save();
      }
      else if (e.Property == SelectedJoystickId1Property)
      {
        // Port values: 0 means none, 1 and 2 show the JoystickNumpad and JoystickCursor hints, and
        // 3 or more selects DirectInput device port - 3. For example, port 4 selects
        // m_directInputList[1].
        int port = (int)e.NewValue;

        // If a source was selected before, every joystick bit on port 1 is released so nothing
        // stays held from that source.
        if ((int)e.OldValue > 0)
        {
          m_computer.releaseJoystick(1, YACERuntime.Joystick.JoystickAll);
        }

        m_config.writeInt("LastJoystick1", port);
        m_config.save();

        // Any listed device currently driving port 1 is unassigned before the new one is assigned,
        // so at most one listed device feeds the port.
        foreach (YACERuntime.DirectInput device in m_directInputList)
        {
          if (device.GetJoystickPort() == 1) device.SetJoystickPort(0);
        }

        // The bound check skips values beyond the device list, for example a saved port larger
        // than the number of devices found at startup.
        if (port > 2 && (port - 3) < m_directInputList.Count) m_directInputList[port - 3].SetJoystickPort(1);

        // The two ports may not share a source. Choosing port 2's current value here resets port 2
        // to 0, which re-enters this method for SelectedJoystickId2.
        if (port == SelectedJoystickId2)
        {
          SelectedJoystickId2 = 0;
        }

        if (port == 1)
        {
          showHint(Properties.Resources.JoystickHint, Properties.Resources.JoystickNumpad);
        }
        else if (port == 2)
        {
          showHint(Properties.Resources.JoystickHint, Properties.Resources.JoystickCursor);
        }

        // The render window receives the new port, and focus goes back to it afterwards.
        if (m_window3D != null) m_window3D.SetJoystick1(port);

        FocusRenderWindow();
      }
      else if (e.Property == SelectedJoystickId2Property)
      {
        // Mirrors the port 1 branch with the ports swapped. No key hint is shown for port 2.
        int port = (int)e.NewValue;

        if ((int)e.OldValue > 0)
        {
          m_computer.releaseJoystick(2, YACERuntime.Joystick.JoystickAll);
        }

        m_config.writeInt("LastJoystick2", port);
        m_config.save();

        foreach (YACERuntime.DirectInput device in m_directInputList)
        {
          if (device.GetJoystickPort() == 2) device.SetJoystickPort(0);
        }

        if (port > 2 && (port - 3) < m_directInputList.Count) m_directInputList[port - 3].SetJoystickPort(2);

        // Clearing port 1 when it holds the same value keeps the two selections distinct.
        if (port == SelectedJoystickId1)
        {
          SelectedJoystickId1 = 0;
        }

        if (m_window3D != null) m_window3D.SetJoystick2(port);

        FocusRenderWindow();
      }
      else if (e.Property == DiskDrive8ActiveProperty)
      {
        // The render window learns the new state as DriveActive info, with 1 or 0 packed into the
        // IntPtr data argument.
        if (m_window3D != null) m_window3D.Notify(m_discDrive8.getSystemHandle(), (int)YACERuntime.EmulationSystem.InfoKey.DriveActive, new IntPtr((bool)e.NewValue ? 1 : 0));

        // Switching on powers the drive and then adds it to the clock. Switching off removes it
        // from the clock first and then powers it off, the reverse order.
        if ((bool)e.NewValue)
        {
          m_discDrive8.powerOn();

          m_clock.addSystem(m_discDrive8);
        }
        else
        {
          m_clock.remSystem(m_discDrive8);

          m_discDrive8.powerOff();

          // Selection moves to drive 9 only if drive 9 is active. With both drives off, drive 8
          // stays selected.
          if (this.DiskDrive8Selected && this.DiskDrive9Active)
          {
            this.DiskDrive8Selected = false;
            this.DiskDrive9Selected = true;
          }
        }

        // Whether a blank disc can be inserted depends on drive state, so the empty-disc command
        // is re-evaluated.
        this.CommandEmptyDisk.UpdateCommand();

        m_config.writeBool("DiskDrive8Active", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == DiskDrive9ActiveProperty)
      {
        if (m_window3D != null) m_window3D.Notify(m_discDrive9.getSystemHandle(), (int)YACERuntime.EmulationSystem.InfoKey.DriveActive, new IntPtr((bool)e.NewValue ? 1 : 0));

        // Same sequence as the drive 8 branch, with the roles of the two drives swapped.
        if ((bool)e.NewValue)
        {
          m_discDrive9.powerOn();

          m_clock.addSystem(m_discDrive9);
        }
        else
        {
          m_clock.remSystem(m_discDrive9);

          m_discDrive9.powerOff();

          if (this.DiskDrive9Selected && this.DiskDrive8Active)
          {
            this.DiskDrive9Selected = false;
            this.DiskDrive8Selected = true;
          }
        }

        this.CommandEmptyDisk.UpdateCommand();

        m_config.writeBool("DiskDrive9Active", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == DiskDrive8SelectedProperty)
      {
        // Only the edge where a selection turns true updates m_discDriveSelected and the stored
        // DiskDriveSelected number. A flag turning false changes neither.
        if ((bool)e.NewValue)
        {
          m_discDriveSelected = m_discDrive8;

          m_config.writeInt("DiskDriveSelected", 8);
          m_config.save();
        }

        this.CommandEmptyDisk.UpdateCommand();
      }
      else if (e.Property == DiskDrive9SelectedProperty)
      {
        if ((bool)e.NewValue)
        {
          m_discDriveSelected = m_discDrive9;

          m_config.writeInt("DiskDriveSelected", 9);
          m_config.save();
        }

        this.CommandEmptyDisk.UpdateCommand();
      }
      else if (e.Property == MouseSupportProperty)
      {
        m_config.writeBool("Mouse1531", (bool)e.NewValue);
        m_config.save();

        // Switching mouse support off releases every mouse bit on port 1 so no button stays
        // pressed.
        if ((bool)e.NewValue == false)
        {
          if (m_computer != null)
          {
            m_computer.releaseJoystick(1, Joystick.MouseAll);
          }
        }

        if (m_window3D != null) m_window3D.SetMouse((bool)e.NewValue);

        FocusRenderWindow();
      }
      else if (e.Property == NTSCProperty)
      {
        bool ntsc = (bool)e.NewValue;

        // NTSC timing is applied through the clock to the computer and both drives in one call.
        m_clock.setNTSC(m_computer, new YACERuntime.DiscDrive[] { m_discDrive8, m_discDrive9 }, ntsc);

        m_config.writeBool("NTSC", ntsc);
        m_config.save();
      }
      else if (e.Property == ScanlineEffectProperty)
      {
        // Cached in a plain field; frameCrop hands this copy to the renderer each time it is
        // called.
        m_scanlineEffect = (bool)e.NewValue;

        m_config.writeBool("ScanlineEffect", m_scanlineEffect);
        m_config.save();
      }
      else if (e.Property == ViewDisassemblerProperty)
      {
        // The disassembler window is created on first use and afterwards only hidden and shown, so
        // it keeps its state. Its IsVisibleChanged handler feeds a user close back into
        // ViewDisassembler.
        if (m_disassemblerWindow == null)
        {
          m_disassemblerWindow = new DisassemblerWindow(Systems);
          m_disassemblerWindow.DisassemblyPath = LogPath;
          m_disassemblerWindow.EmulationSystem = this.SelectedSystemControl;
          m_disassemblerWindow.IsVisibleChanged += m_disassemblerWindow_IsVisibleChanged;
          m_disassemblerWindow.Owner = this;
        }

        if ((bool)e.NewValue == false)
        {
          m_disassemblerWindow.Hide();
        }
        else
        {
          m_disassemblerWindow.Show();
        }

        m_config.writeBool("ViewDisassembler", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == ViewLoggerProperty)
      {
        // The trace window follows the same create-once, hide-or-show pattern as the disassembler.
        if (m_traceWindow == null)
        {
          m_traceWindow = new TraceWindow();
          m_traceWindow.IsVisibleChanged += m_traceWindow_IsVisibleChanged;
          m_traceWindow.Owner = this;
        }

        if ((bool)e.NewValue == false)
        {
          m_traceWindow.Hide();
        }
        else
        {
          m_traceWindow.Show();
        }

        m_config.writeBool("ViewLogger", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == ViewToolbarFilesProperty)
      {
        m_config.writeBool("ViewToolbarFiles", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == ViewToolbarSettingsProperty)
      {
        m_config.writeBool("ViewToolbarSettings", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == ViewToolbarDiskDrivesProperty)
      {
        m_config.writeBool("ViewToolbarDiskDrives", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == ViewToolbarRunControlProperty)
      {
        m_config.writeBool("ViewToolbarRunControl", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == ViewToolbarQuickCommandsProperty)
      {
        m_config.writeBool("ViewToolbarQuickCommands", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == ViewToolbarScriptProperty)
      {
        m_config.writeBool("ViewToolbarScript", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == ViewToolbarMidiProperty)
      {
        m_config.writeBool("ViewToolbarMidi", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == ViewToolbarJoystickProperty)
      {
        m_config.writeBool("ViewToolbarJoystick", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == ViewToolbarSpeedProperty)
      {
        m_config.writeBool("ViewToolbarSpeed", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == ViewToolbarCaptureProperty)
      {
        m_config.writeBool("ViewToolbarCapture", (bool)e.NewValue);
        m_config.save();
      }
      else if (e.Property == ServerActiveProperty)
      {
        if ((bool)e.NewValue)
        {
          // startServer sets ServerActive back to false when it refuses or fails. That re-enters
          // this branch and calls stopServer.
          startServer();
        }
        else
        {
          stopServer();
        }
      }
      else if (e.Property == SelectedMidiReceiveIndexProperty)
      {
        int deviceIndex = (int)e.NewValue;

        // Index 0 is the "-" entry meaning none. Because "-" is prepended to the list, index k
        // opens MIDI input device k - 1; for example, index 2 opens device 1. The device name, not
        // the index, is stored, and Window_Loaded looks it up by name.
        if (deviceIndex == 0)  // None
        {
          m_midiWrapper.stopReceive();

          m_configMidi.writeString("ReceiveDevice", "");
        }
        else if (deviceIndex > 0)
        {

          uint result = m_midiWrapper.startReceive((uint)(deviceIndex - 1));

          // When opening fails, the error with the device name and result code is shown and the
          // selection drops to 0. That re-enters this method and stops receiving.
          if (result != 0)
          {
            MessageBox.Show(this, string.Format(Properties.Resources.ErrorOpenMidiPort, deviceIndex < m_midiInDevices.Count ? m_midiInDevices[deviceIndex] : "Unknown", result), "MIDI Open Receive Port", MessageBoxButton.OK, MessageBoxImage.Hand);

            this.SelectedMidiReceiveIndex = 0;
          }
          else
          {
            if (deviceIndex < m_midiInDevices.Count)
              m_configMidi.writeString("ReceiveDevice", m_midiInDevices[deviceIndex]);
          }
        }

        m_config.save();
      }
      else if (e.Property == SelectedMidiSendIndexProperty)
      {
        // Same index rule as the receive branch, applied to output devices and startSend.
        int deviceIndex = (int)e.NewValue;

        if (deviceIndex == 0)  // None
        {
          m_midiWrapper.stopSend();

          m_configMidi.writeString("SendDevice", "");
        }
        else if (deviceIndex > 0)
        {
          uint result = m_midiWrapper.startSend((uint)(deviceIndex - 1));

          // A failed send port resets the send index to 0, which stops sending.
          if (result != 0)
          {
            MessageBox.Show(this, string.Format(Properties.Resources.ErrorOpenMidiPort, deviceIndex < m_midiOutDevices.Count ? m_midiOutDevices[deviceIndex] : "Unknown", result), "MIDI Open Receive Port", MessageBoxButton.OK, MessageBoxImage.Hand);

            this.SelectedMidiSendIndex = 0;
          }
          else
          {
            if (deviceIndex < m_midiOutDevices.Count)
              m_configMidi.writeString("SendDevice", m_midiOutDevices[deviceIndex]);
          }
        }

        m_config.save();
      }
      else if (e.Property == MIDIModeSIDProperty)
      {
        // SID and cartridge modes are kept complementary: setting one assigns the inverse to the
        // other, and the nested change finds the first flag already consistent, so the recursion
        // stops after one step. Only the branch turning true stores the mode and reconfigures.
        bool mode = (bool)e.NewValue;

        this.MIDIModeCartridge = !mode;

        if (mode)
        {
          m_configMidi.writeString("MidiMode", "SID");
          m_config.save();

          // setMidiCartConfiguration reads the mode just written, so it takes its non-cartridge
          // path, and the wrapper is then detached from the 6850 with a zero handle.
          setMidiCartConfiguration();

          m_midiWrapper.setMidi6850(IntPtr.Zero);
        }
      }
      else if (e.Property == MIDIModeCartridgeProperty)
      {
        bool mode = (bool)e.NewValue;

        this.MIDIModeSID = !mode;

        if (mode)
        {
          m_configMidi.writeString("MidiMode", "Cartridge");
          m_config.save();

          // Cartridge mode enables the emulated 6850 from the stored register settings and
          // connects the MIDI wrapper to the chip handle the computer reports.
          setMidiCartConfiguration();

          m_midiWrapper.setMidi6850(m_computer.getMIDI6850());
        }
      }
      else if (e.Property == DisplayStereoProperty)
      {
        // A change of stereo mode needs a different render window. If the existing window's mode
        // differs, it is closed and reopened (OpenRenderWindow picks the Stereo or Mono context)
        // and its previous position and size are reapplied.
        m_config3D.writeBool("Stereoscopic", (bool)e.NewValue);
        m_config.save();

        if (m_window3D != null)
        {
          bool differnt = m_window3D.IsStereoscopicDisplay() != (bool)e.NewValue;

          if (differnt)
          {
            int x = 0, y = 0, width = 0, height = 0;
            m_window3D.GetWindowPos(ref x, ref y, ref width, ref height);

            CloseRenderWindow();
            OpenRenderWindow();

            m_window3D.MoveWindow(x, y, width, height);
          }
        }
      }
      else if (e.Property == MouseSupportProperty)
      {
        if (m_window3D != null) m_window3D.SetMouse((bool)e.NewValue);
      }
    }

    /// <summary>
    /// When the disassembler window is hidden or closed, ViewDisassembler is turned off so the menu
    /// state follows the window.
    /// </summary>
    void m_disassemblerWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (m_disassemblerWindow.Visibility != System.Windows.Visibility.Visible)
      {
        this.ViewDisassembler = false;
      }
    }

    /// <summary>
    /// The trace window feeds its visibility back into ViewLogger the same way.
    /// </summary>
    void m_traceWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (m_traceWindow.Visibility != System.Windows.Visibility.Visible)
      {
        this.ViewLogger = false;
      }
    }
    #region Exposed commands

    public GUICommand CommandTrace
    {
      get;
      private set;
    }

    public GUICommand CommandSendText
    {
      get;
      private set;
    }

    public GUICommand CommandOpen
    {
      get;
      private set;
    }

    public GUICommand CommandBrowse
    {
      get;
      private set;
    }

    public GUICommand CommandSave
    {
      get;
      private set;
    }

    public GUICommand CommandSaveState
    {
      get;
      private set;
    }

    public GUICommand CommandReset
    {
      get;
      private set;
    }

    public GUICommand CommandContinue
    {
      get;
      private set;
    }

    public GUICommand CommandPause
    {
      get;
      private set;
    }

    public GUICommand CommandStep
    {
      get;
      private set;
    }

    public GUICommand CommandDisassembler
    {
      get;		
      private set;
    }

    public GUICommand CommandEjectCartridge
    {
      get;
      private set;
    }

    public GUICommand CommandEjectDisk
    {
      get;
      private set;
    }
    
    public GUICommand CommandEmptyDisk
    {
      get;
      private set;
    }

    public GUICommand CommandConfigurations
    {
      get;
      private set;
    }

    public GUICommand CommandSID
    {
      get;
      private set;
    }

    public GUICommand CommandVIC
    {
      get;
      private set;
    }

    public GUICommand CommandViewModel2D
    {
      get;
      private set;
    }

    public GUICommand CommandViewScreen2D
    {
      get;
      private set;
    }

    public GUICommand CommandViewScreen3D
    {
      get;
      private set;
    }

    public GUICommand CommandViewScreen3DEdit
    {
      get;
      private set;
    }
    
    public GUICommand CommandConsole
    {
      get;
      private set;
    }

    public GUICommand CommandScript
    {
      get;
      private set;
    }

    public GUICommand CommandScriptEdit
    {
      get;
      private set;
    }

    public GUICommand CommandScriptRemove
    {
      get;
      private set;
    }

    public GUICommand CommandCaptureStart
    {
      get;
      private set;
    }

    public GUICommand CommandCaptureStartQuick
    {
      get;
      private set;
    }

    public GUICommand CommandCaptureStop
    {
      get;
      private set;
    }

    public GUICommand CommandCaptureImage
    {
      get;
      private set;
    }

    public GUICommand CommandLoadPreset3D
    {
      get;
      private set;
    }

    public GUICommand CommandSavePreset3D
    {
      get;
      private set;
    }

    #endregion

    /// <summary>
    /// Position in the quick-command list. CommandSendText_OnExecute advances it after each send.
    /// </summary>
    public static readonly DependencyProperty SelectedCommandIndexProperty  = DependencyProperty.Register("SelectedCommandIndex", typeof(int), typeof(MainWindow), new PropertyMetadata(0));

    public int SelectedCommandIndex
    {
      get
      {
        return (int)GetValue(SelectedCommandIndexProperty);
      }
      set
      {
        SetValue(SelectedCommandIndexProperty, value);
      }
    }

    private GridLength m_lastDisassemblerWidth = new GridLength(1, GridUnitType.Star);

    private GridLength m_lastLoggerHeight = new GridLength(1, GridUnitType.Star);

    /// <summary>
    /// Starts at 3, speed factor 1.0. The setter stores the index but leaves the clock alone until
    /// m_clock exists.
    /// </summary>
    private int m_speedIndex = 3;

    /// <summary>
    /// Plain property without change notification. The setter applies the speed factor to the clock
    /// and checks the matching radio button.
    /// </summary>
    public int SelectedSpeedIndex
    {
      get 
      {
        return m_speedIndex; 
      }

      set
      {
        m_speedIndex = value;

        if (m_clock == null) 
          return;

        // Index to speed factor: 0→0.1, 1→0.25, 2→0.5, 3→1.0, 4→100.0, anything else→1.0. Checking
        // a radio button that was not checked raises radioButtonSpeed_Checked, which assigns the
        // same index once more; that second pass finds the button already checked.
        switch (m_speedIndex)
        {
          case 0:
            m_clock.setSpeed(0.1f);
            radioButtonSpeed10.IsChecked = true;
            break;
          case 1:
            m_clock.setSpeed(0.25f);
            radioButtonSpeed25.IsChecked = true;
            break;
          case 2:
            m_clock.setSpeed(0.5f);
            radioButtonSpeed50.IsChecked = true;
            break;
          case 3:
            m_clock.setSpeed(1.0f);
            radioButtonSpeed100.IsChecked = true;
            break;
          case 4:
            m_clock.setSpeed(100.0f);
            radioButtonSpeedMax.IsChecked = true;
            break;
          default:
            m_clock.setSpeed(1.0f);
            radioButtonSpeed100.IsChecked = true;
            break;
        }
      }
    }
 
    /// <summary>
    /// Index 0–3 into the REU sizes 0, 256, 512 and 1024, applied in OnPropertyChanged.
    /// </summary>
    public static readonly DependencyProperty SelectedREUIndexProperty = DependencyProperty.Register("SelectedREUIndex", typeof(int), typeof(MainWindow), new PropertyMetadata(0));

    public int SelectedREUIndex
    {
      get
      {
        return (int)GetValue(SelectedREUIndexProperty);
      }
      set
      {
        SetValue(SelectedREUIndexProperty, value);
      }
    }

    /// <summary>
    /// The system that the run commands and the disassembler act on. onDebug switches it to
    /// whichever system hit a break.
    /// </summary>
    public static readonly DependencyProperty SelectedSystemControlProperty = DependencyProperty.Register("SelectedSystemControl", typeof(SystemData), typeof(MainWindow), new PropertyMetadata(null));

    public SystemData SelectedSystemControl
    {
      get
      {
        return (SystemData)GetValue(SelectedSystemControlProperty);
      }
      set
      {
        SetValue(SelectedSystemControlProperty, value);
      }
    }

    /// <summary>
    /// The system whose trace modules are listed. Changing it rebuilds TraceModuleList.
    /// </summary>
    public static readonly DependencyProperty SelectedSystemProtocolProperty = DependencyProperty.Register("SelectedSystemProtocol", typeof(SystemData), typeof(MainWindow), new PropertyMetadata(null));

    public SystemData SelectedSystemProtocol
    {
      get
      {
        return (SystemData)GetValue(SelectedSystemProtocolProperty);
      }
      set
      {
        SetValue(SelectedSystemProtocolProperty, value);
      }
    }

    /// <summary>
    /// SystemData wrappers for the computer and both drives. onDebug finds entries by their System
    /// reference.
    /// </summary>
    public ObservableCollection<SystemData> Systems
    {
      get;
      private set;
    }

    private void CanExecuteLoad(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    /// <summary>
    /// Opens a file chosen in a dialog and routes it by extension: .YACE restores a state, .Y3D
    /// loads a 3D preset into the render window, and anything else goes to load() for the drive
    /// named by the command parameter, falling back to the selected drive. The chosen folder
    /// becomes LastOpenDirectory and also seeds LastSaveDirectory if that is still unset.
    /// </summary>
    private void ExecuteLoad(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      OpenFileDialog dialog = new OpenFileDialog();

      if (m_config.readString("LastOpenDirectory") != null)
      {
        dialog.InitialDirectory = m_config.readString("LastOpenDirectory");
      }

      dialog.Filter = Properties.Resources.AllFilesFilter;

      if (dialog.ShowDialog(this) != true)
      {
        FocusRenderWindow();
        return;
      }

      string path = System.IO.Path.GetDirectoryName(dialog.FileName);
      m_config.writeString("LastOpenDirectory", path);

      if (m_config.readString("LastSaveDirectory") == null)
      {
        m_config.writeString("LastSaveDirectory", path);
      }

      YACERuntime.DiscDrive discDrive = GetDriveFromParameter(e.ExecuteParameter);

      // OrdinalIgnoreCase matches any letter casing, so names ending in .yace and .YACE take the
      // same path.
      if (dialog.FileName.EndsWith(".YACE", StringComparison.OrdinalIgnoreCase))
      {
        loadState(dialog.FileName);
      }
      else if (dialog.FileName.EndsWith(".Y3D", StringComparison.OrdinalIgnoreCase))
      {
        if (m_window3D != null) m_window3D.LoadPreset(dialog.FileName);
      }
      else
      {
        load(discDrive, dialog.FileName);
      }

      discDrive.setWriteProtection(false);

      FocusRenderWindow();
    }

    private void CanExecuteBrowse(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    private void ExecuteBrowse(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      m_fileSelectManager.navigate("http://www.emulator-home.example");
    }

    private void CanExecuteSave(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    /// <summary>
    /// Writes the disc of the drive named by the command parameter, or of the selected drive, as a
    /// G64 image. A non-zero result from saveDiscG64 is shown with its number. The directory
    /// bookkeeping mirrors ExecuteLoad with open and save swapped.
    /// </summary>
    private void ExecuteSave(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      SaveFileDialog dialog = new SaveFileDialog();

      if (m_config.readString("LastSaveDirectory") != null)
      {
        dialog.InitialDirectory = m_config.readString("LastSaveDirectory");
      }

      dialog.Filter = "1541 Disc (*.G64)|*.g64";

      if (dialog.ShowDialog(this) != true)
      {
        return;
      }

      string path = System.IO.Path.GetDirectoryName(dialog.FileName);
      m_config.writeString("LastSaveDirectory", path);

      if (m_config.readString("LastOpenDirectory") == null)
      {
        m_config.writeString("LastOpenDirectory", path);
      }

      YACERuntime.DiscDrive discDrive = GetDriveFromParameter(e.ExecuteParameter);

      int result = discDrive.saveDiscG64(dialog.FileName);

      if (result != 0)
      {
        MessageBox.Show(this, string.Format("Error {0} saving file", result), "Error saving file", MessageBoxButton.OK, MessageBoxImage.Hand);
      }

      FocusRenderWindow();
    }

    private void CanExecuteSaveState(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    /// <summary>
    /// Saves a full emulator state through saveState, using the same directory bookkeeping as the
    /// disc save.
    /// </summary>
    private void ExecuteSaveState(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      SaveFileDialog dialog = new SaveFileDialog();

      if (m_config.readString("LastSaveDirectory") != null)
      {
        dialog.InitialDirectory = m_config.readString("LastSaveDirectory");
      }

      dialog.Filter = Properties.Resources.SaveProjectFilter;

      if (dialog.ShowDialog(this) != true)
      {
        FocusRenderWindow();
        return;
      }

      string path = System.IO.Path.GetDirectoryName(dialog.FileName);
      m_config.writeString("LastSaveDirectory", path);

      if (m_config.readString("LastOpenDirectory") == null)
      {
        m_config.writeString("LastOpenDirectory", path);
      }

      string fileAndPath = dialog.FileName;

      // A name without .yace gets it appended because loadState accepts no other extension; the
      // check ignores case.
      if (!fileAndPath.EndsWith(".yace", StringComparison.OrdinalIgnoreCase)) fileAndPath += ".yace";

      saveState(fileAndPath);

      FocusRenderWindow();
    }

    /// <summary>
    /// Reset needs a selected control system and resets only that system, which may be a drive
    /// rather than the computer.
    /// </summary>
    private void CanExecuteResetComputer(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
      if (this.SelectedSystemControl == null)
      {
        e.SetCannnotExecute(Properties.Resources.NoSystemSelected);
      }
    }

    private void ExecuteResetComputer(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      SelectedSystemControl.System.reset();

      FocusRenderWindow();
    }

    /// <summary>
    /// Continue and Step are allowed only while the selected system is in single-step mode; Pause
    /// is allowed only while it is not.
    /// </summary>
    private void CanExecuteContinue(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
      if (SelectedSystemControl == null)
      {
        e.SetCannnotExecute(Properties.Resources.NoSystemSelected);
        return;
      }

      if (SelectedSystemControl.System.isSingleStep() == false)
      {
        e.SetCannnotExecute(Properties.Resources.SystemNotPaused);
        return;
      }
    }

    /// <summary>
    /// run() changes isSingleStep, so the run commands are refreshed right after it.
    /// </summary>
    private void ExecuteContinue(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      SelectedSystemControl.System.run();

      UpdateRunStates();

      FocusRenderWindow();
    }

    private void CanExecuteStep(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
      if (SelectedSystemControl == null)
      {
        e.SetCannnotExecute(Properties.Resources.NoSystemSelected);
        return;
      }

      if (SelectedSystemControl.System.isSingleStep() == false)
      {
        e.SetCannnotExecute(Properties.Resources.SystemNotPaused);
        return;
      }
    }

    private void ExecuteStep(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      SelectedSystemControl.System.step();
    }

    /// <summary>
    /// Opposite test to Continue: Pause is disabled while single-step mode is already on.
    /// </summary>
    private void CanExecutePause(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
      if (SelectedSystemControl == null)
      {
        e.SetCannnotExecute(Properties.Resources.NoSystemSelected);
        return;
      }

      if (SelectedSystemControl.System.isSingleStep() == true)
      {
        e.SetCannnotExecute(Properties.Resources.SystemNotPaused);
        return;
      }
    }

    private void ExecutePause(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      SelectedSystemControl.System.pause();

      UpdateRunStates();

      FocusRenderWindow();
    }

    private void CommandDisassembler_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    private void CommandDisassembler_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      this.ViewDisassembler = !this.ViewDisassembler;
    }

    private void CommandSendText_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    /// <summary>
    /// Types the selected quick command into the computer as ASCII and advances
    /// SelectedCommandIndex, so repeated presses walk 0→1→2→3→0: load the directory from the
    /// selected drive, LIST, load the first file with ,1, then RUN. Index 4 sends its OPEN
    /// 1,&lt;drive&gt;,15 line and leaves the index unchanged. For example, with drive 9 selected,
    /// index 0 sends LOAD "$",9 and moves to index 1.
    /// </summary>
    private void CommandSendText_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      int drive = 8;

      if (DiskDrive9Selected) drive = 9;

      switch (SelectedCommandIndex)
      {
        case 0:
          m_computer.sendAsciiText(string.Format("LOAD \"$\",{0}\n", drive));
          SelectedCommandIndex = 1;
          break;
        case 1:
          m_computer.sendAsciiText("LIST\n");
          SelectedCommandIndex = 2;
          break;
        case 2:
          m_computer.sendAsciiText(string.Format("LOAD \"*\",{0},1\n", drive));
          SelectedCommandIndex = 3;
          break;
        case 3:
          m_computer.sendAsciiText("RUN\n");
          SelectedCommandIndex = 0;
          break;
        case 4:
          m_computer.sendAsciiText(string.Format("OPEN 1,{0},15,\"N0:YACE,OM\":CLOSE 1\n", drive));
          break;
      }

      FocusRenderWindow();
    }

    /// <summary>
    /// Trace toggles the log window but needs a protocol system to be selected.
    /// </summary>
    private void CommandTrace_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
      if (SelectedSystemProtocol == null)
      {
        e.SetCannnotExecute(Properties.Resources.NoSystemSelected);
        return;
      }
    }

    private void CommandTrace_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      this.ViewLogger = !this.ViewLogger;
    }

    private void CommandSID_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    /// <summary>
    /// The SID window is modal and owned by this window, so the main window is blocked until it
    /// closes.
    /// </summary>
    private void CommandSID_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      SIDWindow window = new SIDWindow(m_computer);
      window.Owner = this;
      window.ShowDialog();
    }

    private void CommandVIC_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    /// <summary>
    /// Like the other view commands below, this calls into m_window3D to set one
    /// RenderWindow3D.DisplayMode and then focuses the render window.
    /// </summary>
    private void CommandVIC_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      m_window3D.SetViewMode(RenderWindow3D.DisplayMode.VicPalette);

      m_window3D.Focus();
    }

    private void CommandViewModel2D_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    private void CommandViewModel2D_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      m_window3D.SetViewMode(RenderWindow3D.DisplayMode.Flat2DEmu);

      m_window3D.Focus();
    }

    private void CommandViewScreen2D_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    private void CommandViewScreen2D_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      m_window3D.SetViewMode(RenderWindow3D.DisplayMode.Flat2DScreen);

      m_window3D.Focus();
    }

    private void CommandViewScreen3D_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    private void CommandViewScreen3D_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      m_window3D.SetViewMode(RenderWindow3D.DisplayMode.ScreenWith3D);

      m_window3D.Focus();
    }

    private void CommandViewScreen3DEdit_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    private void CommandViewScreen3DEdit_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      m_window3D.SetViewMode(RenderWindow3D.DisplayMode.Edit3D);

      m_window3D.Focus();
    }

    /// <summary>
    /// Recording is disabled while the render window is already encoding. When there is no render
    /// window, the command stays enabled.
    /// </summary>
    private void CommandCaptureStart_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
      if (m_window3D != null && m_window3D.IsEncoding()) 
        e.SetCannnotExecute(Properties.Resources.AllreadyRecording);
    }

    /// <summary>
    /// Records to a user-chosen .mp4 path in the document folder, limited to 3600 seconds. The
    /// dialog adds the mp4 extension when it is missing.
    /// </summary>
    private void CommandCaptureStart_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      SaveFileDialog dialog = new SaveFileDialog();
      dialog.InitialDirectory = m_documentPath;
      dialog.Filter = "MP4 (*.mp4)|*.mp4";
      dialog.AddExtension = true;
      dialog.CheckPathExists = true;
      dialog.DefaultExt = "mp4";

      if (dialog.ShowDialog(this) != true) return;

      startCapture(dialog.FileName, 3600);

      FocusRenderWindow();
    }

    private void CommandCaptureStartQuick_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
      if (m_window3D != null && m_window3D.IsEncoding())
        e.SetCannnotExecute(Properties.Resources.AllreadyRecording);
    }

    /// <summary>
    /// Quick recording always writes YACE.mp4 in the document folder, so each quick recording
    /// reuses that file name.
    /// </summary>
    private void CommandCaptureStartQuick_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      startCapture(System.IO.Path.Combine(m_documentPath, "YACE.mp4"), 3600);

      FocusRenderWindow();
    }

    /// <summary>
    /// Stop is disabled only when a render window exists and is not encoding.
    /// </summary>
    private void CommandCaptureStop_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
      if (m_window3D != null && m_window3D.IsEncoding() == false)
        e.SetCannnotExecute(Properties.Resources.NotRecording);
    }

    private void CommandCaptureStop_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      stopCapture();

      FocusRenderWindow();
    }

    private void CommandCaptureImage_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    /// <summary>
    /// Shows the fixed overlay for one second and asks the computer to save its next frame as a
    /// timestamped BMP. Because the overlay is added first, the saved frame can include it.
    /// </summary>
    private void CommandCaptureImage_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      AddYaceOverlay(1);

      m_computer.saveNextFrame(CreateBmpFileName());

      FocusRenderWindow();
    }

    /// <summary>
    /// Puts a fixed text, converted to ROM character codes, into overlay slot 2 at 334,254, and
    /// removes that slot after the given number of seconds on a thread-pool continuation. showHint
    /// uses slot 2 for its main line as well, so a removal by either clears whatever the slot shows
    /// at that moment.
    /// </summary>
    private void AddYaceOverlay(int seconds)
    {
      m_computer.addOverlay(2, 334, 254, 1, m_computer.stringToRomChar("WWW.EMULATOR-HOME.EXAMPLE"));

      Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(t =>
      {
        if (m_computer != null) m_computer.remOverlay(2);
      });

    }


    private void CommandConsole_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    private void CommandConsole_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      // The console gets the clock, the computer, both drives and this window. It is modeless, so
      // several consoles can be open at once.
      ConsoleWindow window = new ConsoleWindow(m_clock, m_computer, m_discDrive8, m_discDrive9, this);
      window.Owner = this;
      window.Show();
    }

    private void CommandScript_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    /// <summary>
    /// Loads a script file chosen from the document folder and activates it according to its
    /// extension: .cs as C#, .vb as Visual Basic. Files with other extensions are ignored.
    /// </summary>
    private void CommandScript_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      OpenFileDialog dialog = new OpenFileDialog();
      dialog.InitialDirectory = m_documentPath;
      dialog.Filter = Properties.Resources.ScriptFileFilter;

      if (dialog.ShowDialog(this) != true) return;

      if (dialog.FileName.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
      {
        activateScript(YACEAutomation.CodeProvider.ScriptLanguage.CSharp, File.ReadAllText(dialog.FileName));
      }
      else if (dialog.FileName.EndsWith(".vb", StringComparison.OrdinalIgnoreCase))
      {
        activateScript(YACEAutomation.CodeProvider.ScriptLanguage.VBasic, File.ReadAllText(dialog.FileName));
      }
    }

    private void CommandScriptEdit_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    private void CommandScriptEdit_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      ScriptWindow window = new ScriptWindow(m_config, m_documentPath);
      window.Owner = this;
      window.Show();
    }

    private void CommandScriptRemove_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    private void CommandScriptRemove_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      deactivateScript();
    }

    /// <summary>
    /// Maps drive number 8 or 9 to its drive object. Any other number yields null, which the
    /// can-execute handlers report as NoDriveSelected.
    /// </summary>
    private YACERuntime.DiscDrive GetDiskDrive(int diskDrive)
    {
      if (diskDrive == 8)
      {
        return m_discDrive8;
      }
      else if (diskDrive == 9)
      {
        return m_discDrive9;
      }
      return null;
    }

    /// <summary>
    /// The parameter must be a string naming drive 8 or 9. For example, "9" enables the command for
    /// drive 9, while null or a non-string value disables it.
    /// </summary>
    private void CommandEmptyDisk_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
      if (executeParameter == null)
      {
        e.SetCannnotExecute(Properties.Resources.NoDriveSelected);
        return;
      }

      if (!(executeParameter is string))
      {
        e.SetCannnotExecute(Properties.Resources.NoDriveSelected);
        return;
      }

      YACERuntime.DiscDrive drive = GetDiskDrive(int.Parse(executeParameter as string));

      if (drive == null)
      {
        e.SetCannnotExecute(Properties.Resources.NoDriveSelected);
        return;
      }
    }

    /// <summary>
    /// Inserts a blank disc into the named drive. A non-string parameter or an unknown drive number
    /// does nothing.
    /// </summary>
    private void CommandEmptyDisk_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      if (!(executeParameter is string)) return;

      YACERuntime.DiscDrive drive = GetDiskDrive(int.Parse(executeParameter as string));

      if (drive == null) return;

      drive.insertEmptyDisc();
    }

    private void CommandEjectCartridge_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {

    }

    /// <summary>
    /// Unmounts the cartridge whenever any string parameter is given; the parameter's value itself
    /// is not read.
    /// </summary>
    private void CommandEjectCartridge_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      if (!(executeParameter is string)) return;

      m_discCRT.unmount();
    }

    /// <summary>
    /// Ejecting needs a known drive that actually holds a disc.
    /// </summary>
    private void CommandEjectDisk_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
      if (executeParameter == null)
      {
        e.SetCannnotExecute(Properties.Resources.NoDriveSelected);
        return;
      }

      if (!(executeParameter is string))
      {
        e.SetCannnotExecute(Properties.Resources.NoDriveSelected);
        return;
      }

      YACERuntime.DiscDrive drive = GetDiskDrive(int.Parse(executeParameter as string));

      if (drive == null)
      {
        e.SetCannnotExecute(Properties.Resources.NoDriveSelected);
        return;
      }

      // An empty or null currentDiskFile is treated as an empty drive.
      if (String.IsNullOrEmpty(drive.currentDiskFile()))
      {
        e.SetCannnotExecute(Properties.Resources.NoDiscInDrive);
        return;
      }
    }

    private void CommandEjectDisk_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      if (!(executeParameter is string)) return;

      YACERuntime.DiscDrive drive = GetDiskDrive(int.Parse(executeParameter as string));

      if (drive == null) return;

      drive.ejectDisk();
    }

    private void CommandConfigurations_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
    }

    /// <summary>
    /// Shows the configuration dialog modally. If it reports NeedsRestart and the user confirms, a
    /// new process of the application is started and this one shuts down. Otherwise, including when
    /// the user declines, the log paths are re-announced and the MIDI and Gamebase settings are
    /// reapplied from the possibly changed configuration.
    /// </summary>
    private void CommandConfigurations_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      ConfigurationWindow window = new ConfigurationWindow(m_config, m_documentPath);

      window.ShowDialog();

      if (window.NeedsRestart)
      {
        if (MessageBox.Show(this, Properties.Resources.RequireRestart, Properties.Resources.RequireRestartTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
        {
          // Restarting is set before Shutdown. When this runs from the ROM check in
          // Window_Initialized, that method reads the flag on return and skips starting a second
          // process.
          Restarting = true;
          Process.Start(Application.ResourceAssembly.Location);
          Application.Current.Shutdown();
        }
        else
        {
          NotifyPropertyChanged("LogPath");
          NotifyPropertyChanged("LogPathC64");
          NotifyPropertyChanged("LogPath15418");
          NotifyPropertyChanged("LogPath15419");

          setMidiSidConfiguration();
          setMidiCartConfiguration();
          setGamebaseConfiguration();
        }
      }
      else
      {
        NotifyPropertyChanged("LogPath");
        NotifyPropertyChanged("LogPathC64");
        NotifyPropertyChanged("LogPath15418");
        NotifyPropertyChanged("LogPath15419");

        setMidiSidConfiguration();
        setMidiCartConfiguration();
        setGamebaseConfiguration();
      }


    }

    private void CommandLoadPreset3D_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
      if (m_window3D == null)
      {
        e.SetCannnotExecute(Properties.Resources.Display3DNotActive);
        return;
      }
    }

    /// <summary>
    /// Loads a 3D preset from the document folder into the render window. Cancelling the dialog
    /// only returns focus to the render window.
    /// </summary>
    private void CommandLoadPreset3D_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      OpenFileDialog dialog = new OpenFileDialog();

      dialog.InitialDirectory = m_documentPath;
      dialog.Filter = Properties.Resources.Preset3DFileFilter;

      if (dialog.ShowDialog(this) != true)
      {
        FocusRenderWindow();
        return;
      }

      // A file not ending in .y3d (in any case) is ignored without a message.
      if (!dialog.FileName.EndsWith(".y3d", StringComparison.OrdinalIgnoreCase)) return;

      if (m_window3D == null) return;

      m_window3D.LoadPreset(dialog.FileName);

      FocusRenderWindow();
    }

    private void CommandSavePreset3D_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
    {
      if (m_window3D == null)
      {
        e.SetCannnotExecute(Properties.Resources.Display3DNotActive);
        return;
      }
    }

    /// <summary>
    /// Saves the render window's current settings as a 3D preset, prompting before overwriting. A
    /// chosen name not ending in .y3d is ignored without a message.
    /// </summary>
    private void CommandSavePreset3D_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
    {
      SaveFileDialog dialog = new SaveFileDialog();

      dialog.InitialDirectory = m_documentPath;
      dialog.Filter = Properties.Resources.Preset3DFileFilter;
      dialog.OverwritePrompt = true;
      dialog.AddExtension = true;

      if (dialog.ShowDialog(this) != true)
      {
        FocusRenderWindow();
        return;
      }

      if (!dialog.FileName.EndsWith(".y3d", StringComparison.OrdinalIgnoreCase)) return;

      if (m_window3D == null) return;

      m_window3D.SavePreset(dialog.FileName);

      FocusRenderWindow();
    }

    /// <summary>
    /// Passes the stored Gamebase connection string and three URLs to the file-select manager.
    /// Missing entries are passed on as read, null included.
    /// </summary>
    private void setGamebaseConfiguration()
    {
      string connection = m_configGamebase.readString("GamebaseConnection");
      string url1 = m_configGamebase.readString("GamebaseUrl1");
      string url2 = m_configGamebase.readString("GamebaseUrl2");
      string url3 = m_configGamebase.readString("GamebaseUrl3");

      m_fileSelectManager.SetGamebaseConnections(connection, new string[] { url1, url2, url3 });
    }

    /// <summary>
    /// Configures the emulated 6850 from the MIDI context. Missing values fall back to control 4,
    /// status 6, tx 5, rx 7, freq 1 and irq 0, and the registers are passed in the order control,
    /// status, rx, tx. In Cartridge mode the chip is enabled before the wrapper is pointed at it;
    /// otherwise the wrapper is detached before the chip is disabled, the mirror of the enabling
    /// order.
    /// </summary>
    private void setMidiCartConfiguration()
    {
      string midiMode = m_configMidi.readString("MidiMode");
      Int32? regControl = m_configMidi.readInt("MidiCartRegControl");
      Int32? regStatus = m_configMidi.readInt("MidiCartRegStatus");
      Int32? regTx = m_configMidi.readInt("MidiCartRegTx");
      Int32? regRx = m_configMidi.readInt("MidiCartRegRx");
      Int32? freq = m_configMidi.readInt("MidiCartFreq");
      Int32? irq = m_configMidi.readInt("MidiCartIRQ");

      if (midiMode == null)
      {
        midiMode = "";
      }

      if (regControl == null)
      {
        regControl = 4;
      }
      if (regStatus == null)
      {
        regStatus = 6;
      }
      if (regTx == null)
      {
        regTx = 5;
      }
      if (regRx == null)
      {
        regRx = 7;
      }
      if (freq == null)
      {
        freq = 1;
      }
      if (irq == null)
      {
        irq = 0;
      }

      if (midiMode.Equals("Cartridge", StringComparison.OrdinalIgnoreCase))
      {
        m_computer.setMIDI6850(true, (int)regControl, (int)regStatus, (int)regRx, (int)regTx, (int)freq, (int)irq);

        m_midiWrapper.setMidi6850(m_computer.getMIDI6850());
      }
      else
      {
        m_midiWrapper.setMidi6850(IntPtr.Zero);
        m_computer.setMIDI6850(false, (int)regControl, (int)regStatus, (int)regRx, (int)regTx, (int)freq, (int)irq);
      }
    }

    /// <summary>
    /// Missing transpose values default to 0 and every missing channel value to -1. All ten values
    /// then go to the MIDI wrapper in this order: channel config, three play channels, three
    /// control channels, three transposes.
    /// </summary>
    private void setMidiSidConfiguration()
    {
      Int32? channelConfig = m_configMidi.readInt("ChannelConfig");
      Int32? transpose1 = m_configMidi.readInt("Osc1Transpose");
      Int32? transpose2 = m_configMidi.readInt("Osc2Transpose");
      Int32? transpose3 = m_configMidi.readInt("Osc3Transpose");
      Int32? control1 = m_configMidi.readInt("ChannelOsc1Control");
      Int32? control2 = m_configMidi.readInt("ChannelOsc2Control");
      Int32? control3 = m_configMidi.readInt("ChannelOsc3Control");
      Int32? play1 = m_configMidi.readInt("ChannelOsc1Play");
      Int32? play2 = m_configMidi.readInt("ChannelOsc2Play");
      Int32? play3 = m_configMidi.readInt("ChannelOsc3Play");

      if (transpose1 == null)
      {
        transpose1 = 0;
      }
      if (transpose2 == null)
      {
        transpose2 = 0;
      }
      if (transpose3 == null)
      {
        transpose3 = 0;
      }
      if (channelConfig == null)
      {
        channelConfig = -1;
      }
      if (control1 == null)
      {
        control1 = -1;
      }
      if (control2 == null)
      {
        control2 = -1;
      }
      if (control3 == null)
      {
        control3 = -1;
      }
      if (play1 == null)
      {
        play1 = -1;
      }
      if (play2 == null)
      {
        play2 = -1;
      }
      if (play3 == null)
      {
        play3 = -1;
      }

      m_midiWrapper.setMidiConfiguration((int)channelConfig, (int)play1, (int)play2, (int)play3, (int)control1, (int)control2, (int)control3, (int)transpose1, (int)transpose2, (int)transpose3);
    }

    /// <summary>
    /// Re-evaluates every command whose enabled state depends on run state, the selected systems,
    /// drive contents or encoding. Call it after any of these change. Worker tasks reach it through
    /// Dispatcher.BeginInvoke.
    /// </summary>
    private void UpdateRunStates()
    {
      CommandContinue.UpdateCommand();
      CommandPause.UpdateCommand();
      CommandStep.UpdateCommand();
      CommandReset.UpdateCommand();
      CommandTrace.UpdateCommand();
      CommandSID.UpdateCommand();
      CommandEmptyDisk.UpdateCommand();
      this.CommandCaptureStart.UpdateCommand();
      this.CommandCaptureStartQuick.UpdateCommand();
      this.CommandCaptureStop.UpdateCommand();

    }

    /// <summary>
    /// Per-drive status values for the UI. Track and sector text start as "-"; LED, motor and
    /// modified-disc flags start false. onInfo and onTimer update them.
    /// </summary>
    public static readonly DependencyProperty CurrentSectorProperty8 = DependencyProperty.Register("CurrentSector8", typeof(String), typeof(MainWindow), new PropertyMetadata("-"));
    public static readonly DependencyProperty CurrentSectorProperty9 = DependencyProperty.Register("CurrentSector9", typeof(String), typeof(MainWindow), new PropertyMetadata("-"));

    public static readonly DependencyProperty CurrentTrackProperty8 = DependencyProperty.Register("CurrentTrack8", typeof(String), typeof(MainWindow), new PropertyMetadata("-"));
    public static readonly DependencyProperty CurrentTrackProperty9 = DependencyProperty.Register("CurrentTrack9", typeof(String), typeof(MainWindow), new PropertyMetadata("-"));

    public static readonly DependencyProperty DriveLEDProperty8 = DependencyProperty.Register("DriveLED8", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    public static readonly DependencyProperty DriveLEDProperty9 = DependencyProperty.Register("DriveLED9", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

    public static readonly DependencyProperty DriveMotorProperty8 = DependencyProperty.Register("DriveMotor8", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    public static readonly DependencyProperty DriveMotorProperty9 = DependencyProperty.Register("DriveMotor9", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

    public static readonly DependencyProperty DriveDiscProperty8 = DependencyProperty.Register("DriveDisc8", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    public static readonly DependencyProperty DriveDiscProperty9 = DependencyProperty.Register("DriveDisc9", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

    public String CurrentSector8
    {
      get
      {
        return (String)GetValue(CurrentSectorProperty8);
      }
      set
      {
        SetValue(CurrentSectorProperty8, value);
      }
    }

    public String CurrentSector9
    {
      get
      {
        return (String)GetValue(CurrentSectorProperty9);
      }
      set
      {
        SetValue(CurrentSectorProperty9, value);
      }
    }

    public String CurrentTrack8
    {
      get
      {
        return (String)GetValue(CurrentTrackProperty8);
      }
      set
      {
        SetValue(CurrentTrackProperty8, value);
      }
    }

    public String CurrentTrack9
    {
      get
      {
        return (String)GetValue(CurrentTrackProperty9);
      }
      set
      {
        SetValue(CurrentTrackProperty9, value);
      }
    }

    public bool DriveLED8
    {
      get
      {
        return (bool)GetValue(DriveLEDProperty8);
      }
      set
      {
        SetValue(DriveLEDProperty8, value);
      }
    }

    public bool DriveLED9
    {
      get
      {
        return (bool)GetValue(DriveLEDProperty9);
      }
      set
      {
        SetValue(DriveLEDProperty9, value);
      }
    }

    public bool DriveMotor8
    {
      get
      {
        return (bool)GetValue(DriveMotorProperty8);
      }
      set
      {
        SetValue(DriveMotorProperty8, value);
      }
    }

    public bool DriveMotor9
    {
      get
      {
        return (bool)GetValue(DriveMotorProperty9);
      }
      set
      {
        SetValue(DriveMotorProperty9, value);
      }
    }

    public bool DriveDisc8
    {
      get
      {
        return (bool)GetValue(DriveDiscProperty8);
      }
      set
      {
        SetValue(DriveDiscProperty8, value);
      }
    }

    public bool DriveDisc9
    {
      get
      {
        return (bool)GetValue(DriveDiscProperty9);
      }
      set
      {
        SetValue(DriveDiscProperty9, value);
      }
    }

    /// <summary>
    /// Indices into MidiOutDevices and MidiInDevices, where 0 is the "-" entry. OnPropertyChanged
    /// opens or closes the matching port.
    /// </summary>
    public static readonly DependencyProperty SelectedMidiSendIndexProperty = DependencyProperty.Register("SelectedMidiSendIndex", typeof(int), typeof(MainWindow), new PropertyMetadata(0));
    public int SelectedMidiSendIndex
    {
      get
      {
        return (int)GetValue(SelectedMidiSendIndexProperty);
      }
      set
      {
        SetValue(SelectedMidiSendIndexProperty, value);
      }
    }


    public static readonly DependencyProperty SelectedMidiReceiveIndexProperty = DependencyProperty.Register("SelectedMidiReceiveIndex", typeof(int), typeof(MainWindow), new PropertyMetadata(0));
    public int SelectedMidiReceiveIndex
    {
      get
      {
        return (int)GetValue(SelectedMidiReceiveIndexProperty);
      }
      set
      {
        SetValue(SelectedMidiReceiveIndexProperty, value);
      }
    }


    /// <summary>
    /// Device names for the MIDI lists, with "-" at index 0, so list index k names wrapper device k
    /// - 1.
    /// </summary>
    private ObservableCollection<string> m_midiInDevices = new ObservableCollection<string>();

    public ObservableCollection<string> MidiInDevices
    {
      get
      {
        return m_midiInDevices;
      }
    }

    private ObservableCollection<string> m_midiOutDevices = new ObservableCollection<string>();

    public ObservableCollection<string> MidiOutDevices
    {
      get
      {
        return m_midiOutDevices;
      }
    }

    /// <summary>
    /// Every DirectInput device found at startup, whether it opened or not, in query order. The
    /// port - 3 lookup in OnPropertyChanged indexes this list.
    /// </summary>
    private List<YACERuntime.DirectInput> m_directInputList = new List<YACERuntime.DirectInput>();

    /// <summary>
    /// Root folder for disc images: the configured DiskImagesPath, or the user's Personal folder
    /// when that is unset or empty. It is read again on each access.
    /// </summary>
    public String DiskImagePath
    {
      get
      {
        string result = m_config.readString("DiskImagesPath");

        if (string.IsNullOrEmpty(result))
        {
          result = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        return result;
      }
    }

    /// <summary>
    /// Runs every 25 ms on the UI thread. Devices with port 0 or less are skipped. For each device
    /// whose ReadState succeeds, the release mask is applied to its port before the set mask, and a
    /// zero mask sends nothing.
    /// </summary>
    private void joystickDispatcher_Tick(object sender, EventArgs e)
    {
      foreach (DirectInput device in m_directInputList)
      {
        int port = device.GetJoystickPort();

        if (port <= 0) continue;

        if (device.ReadState())
        {
          int releaseState = device.GetReleaseState();
          if (releaseState != 0)
          {
            m_computer.releaseJoystick(port, (Joystick)releaseState);
          }

          int setState = device.GetSetState();
          if (setState != 0)
          {
            m_computer.setJoystick(port, (Joystick)setState);
          }
        }
      }
    }

    /// <summary>
    /// First startup stage, before the window is shown. It creates the document and app-data
    /// folders, opens Config.ini and its contexts, and diverts to ROM setup if any ROM file is
    /// missing. It then creates the emulation objects, applies the DisassembleOnBreak, REU and
    /// stereo settings and opens the render window; starting the machines is left to Window_Loaded.
    /// </summary>
    private void Window_Initialized(object sender, EventArgs e)
    {
      m_documentPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), "YACE");

      if (!Directory.Exists(m_documentPath))
      {
        Directory.CreateDirectory(m_documentPath);
      }

      string appDataPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "YACE");

      if (!Directory.Exists(appDataPath))
      {
        Directory.CreateDirectory(appDataPath);
      }

      // With a trailing backslash in m_documentPath, later code can append file names by plain
      // concatenation, as the Default.cs write below does.
      if (m_documentPath.Last() != '\\') m_documentPath = m_documentPath + '\\';

      // Writes the empty script template as Default.cs at every start, replacing any existing file
      // of that name. Write errors are ignored.
      try { File.WriteAllText(m_documentPath + "Default.cs", s_scriptEmpty); }
      catch (Exception) { }

      m_config = new YACERuntime.Configuration(Path.Combine(appDataPath, "Config.ini"));

      // Each context is fetched, or created when absent, so every later read has a context to work
      // on. The 3D context has Views, Mono and Stereo child contexts.
      m_configServer = m_config.getContext("Server");

      if (m_configServer == null)
      {
        m_configServer = m_config.createContext("Server");
      }

      m_configRom = m_config.getContext("ROM");

      if (m_configRom == null)
      {
        m_configRom = m_config.createContext("ROM");
      }

      m_configMidi = m_config.getContext("MIDI");

      if (m_configMidi == null)
      {
        m_configMidi = m_config.createContext("MIDI");
      }

      m_configGamebase = m_config.getContext("Gamebase");

      if (m_configGamebase == null)
      {
        m_configGamebase = m_config.createContext("Gamebase");
      }

      m_config3D = m_config.getContext("3D");

      if (m_config3D == null)
      {
        m_config3D = m_config.createContext("3D");
      }

      // The 3D child contexts hang off m_config3D, not off the root.
      m_config3DViews = m_config3D.getContext("Views");

      if (m_config3DViews == null)
      {
        m_config3DViews = m_config3D.createContext("Views");
      }

      m_config3DMono = m_config3D.getContext("Mono");

      if (m_config3DMono == null)
      {
        m_config3DMono = m_config3D.createContext("Mono");
      }

      m_config3DStereo = m_config3D.getContext("Stereo");

      if (m_config3DStereo == null)
      {
        m_config3DStereo = m_config3D.createContext("Stereo");
      }

      m_configLog = m_config.getContext("Logging");

      if (m_configLog == null)
      {
        m_configLog = m_config.createContext("Logging");
      }

      // LogPath defaults to a Logs folder under the document path. Its setter stores the path with
      // a trailing backslash and creates the folder.
      if (string.IsNullOrEmpty(LogPath))
      {
        LogPath = Path.Combine(m_documentPath, "Logs");
      }

      string rom_kernal = m_configRom.readString("Kernal");
      string rom_basic = m_configRom.readString("Basic");
      string rom_char = m_configRom.readString("Char");
      string rom_drive1541_C000 = m_configRom.readString("1541.C000");
      string rom_drive1541_E000 = m_configRom.readString("1541.E000");

      // All five ROM paths must name existing files, and File.Exists returns false for a null
      // path, so a ROM that was never configured counts as missing. The user is sent to the
      // configuration dialog and the application restarts, unless that dialog already started the
      // restart.
      if (!File.Exists(rom_kernal) || !File.Exists(rom_basic) || !File.Exists(rom_char) || !File.Exists(rom_drive1541_C000) || !File.Exists(rom_drive1541_E000))
      {
        MessageBox.Show(this, Properties.Resources.SetupROMs, Properties.Resources.SetupROMsTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        CommandConfigurations.Execute(null);

        if (Restarting) return;

        Restarting = true;
        Process.Start(Application.ResourceAssembly.Location);
        Application.Current.Shutdown();
        return;
      }

      // Announces the log paths now that m_configLog holds them, so bindings read them again.
      NotifyPropertyChanged("LogPath");
      NotifyPropertyChanged("LogPathC64");
      NotifyPropertyChanged("LogPath15418");
      NotifyPropertyChanged("LogPath15419");

      // The runtime is started and given its trace folder before any emulation object is built.
      YACE.startup();

      YACE.setTraceFilePath(LogPath);

      m_clock = new Clock();
      // The computer and both drives share one clock. Each drive receives the computer and its
      // device number, and both drives load the same two ROM images.
      m_computer = new Computer(m_clock, rom_kernal, rom_basic, rom_char);
      m_discDrive8 = new DiscDrive(m_clock, m_computer, 8, rom_drive1541_C000, rom_drive1541_E000);
      m_discDrive9 = new DiscDrive(m_clock, m_computer, 9, rom_drive1541_C000, rom_drive1541_E000);
      m_fileLibrary = new FileLibraryWrapper(m_computer, m_discDrive8, m_discDrive9, this.DiskImagePath);

      // Four disc holders: one per drive for disc images, one for programs injected into memory,
      // and one for cartridges.
      m_disc8 = new Disc(m_clock);
      m_disc9 = new Disc(m_clock);
      m_discMem = new Disc(m_clock);
      m_discCRT = new Disc(m_clock);

      m_computer.setFileLibrary(m_fileLibrary);
      
      // Order matters: Systems[0] is the computer and becomes both the control and the protocol
      // selection.
      Systems.Add(new SystemData("C64", m_computer));
      Systems.Add(new SystemData("1541-8", m_discDrive8));
      Systems.Add(new SystemData("1541-9", m_discDrive9));

      // Drive 8 is the load target until Window_Loaded applies the saved DiskDriveSelected.
      m_discDriveSelected = m_discDrive8;

      SelectedSystemControl = Systems[0];
      SelectedSystemProtocol = Systems[0];

      bool? disassembleOnBreak = m_configLog.readBool("DisassembleOnBreak");

      if (disassembleOnBreak != null)
      {
        DisassembleOnBreak = (bool)disassembleOnBreak;
      }

      // A missing LastREU is stored as 0. The size maps back to an index (256→1, 512→2, 1024→3,
      // anything else→0), and assigning the index raises OnPropertyChanged, which calls setREU.
      // When the index stays at its default 0, no change event fires.
      int? reuSize = m_config.readInt("LastREU");

      if (reuSize == null)
      {
        reuSize = 0;

        m_config.writeInt("LastREU", (int)reuSize);
        m_config.save();
      }

      switch ((int)reuSize)
      {
        case 0:
          SelectedREUIndex = 0;
          break;
        case 256:
          SelectedREUIndex = 1;
          break;
        case 512:
          SelectedREUIndex = 2;
          break;
        case 1024:
          SelectedREUIndex = 3;
          break;
        default:
          SelectedREUIndex = 0;
          break;
      }

      // The sound output is bound to the computer with the value 22050. It is opened later in
      // Window_Loaded.
      m_directSound = new YACERuntime.AudioPlayerWrapper(m_computer, 22050);

      m_midiWrapper = new YACERuntime.MIDIReceiverWrapper(m_computer);

      // Stereo is offered only when a stereoscopic display exists. A saved Stereoscopic flag is
      // applied before OpenRenderWindow so the window opens in that mode; m_window3D is still null
      // at this point, so the change handler only stores the flag.
      this.DisplayStereoAvailable = YACERuntime.RenderWindow3D.HasStereoscopicDisplay();

      bool? stereo = m_config3D.readBool("Stereoscopic");

      if (stereo != null && (bool)stereo)
      {
        this.DisplayStereo = true;
      }


      OpenRenderWindow();
    }

    /// <summary>
    /// Creates the render window once; calling it again while the window exists does nothing.
    /// Width, height and frame-rate numerator and denominator come from the Stereo or Mono context,
    /// with -1 for any missing value, and are matched to a display mode. Exclusive fullscreen comes
    /// from the 3D context and defaults to false.
    /// </summary>
    private void OpenRenderWindow()
    {
      if (m_window3D != null) return;

      // Render mode is switched on before the window exists and is switched off again in
      // CloseRenderWindow.
      m_computer.setRenderMode(true);

      // DisplayStereo decides which of the two contexts supplies the size and rate values.
      YACERuntime.Configuration context3D = this.DisplayStereo ? m_config3DStereo : m_config3DMono;

      Int32? windowWidth = context3D.readInt("Width");

      if (windowWidth == null)
      {
        windowWidth = -1;
      }

      Int32? windowHeight = context3D.readInt("Height");

      if (windowHeight == null)
      {
        windowHeight = -1;
      }

      Int32? windowRateNum = context3D.readInt("FpsNumerator");

      if (windowRateNum == null)
      {
        windowRateNum = -1;
      }

      Int32? windowRateDenum = context3D.readInt("FpsDenumerator");

      if (windowRateDenum == null)
      {
        windowRateDenum = -1;
      }

      bool? fullscreen = m_config3D.readBool("ExclusivFullscreen");

      if (fullscreen == null)
      {
        fullscreen = false;
      }

      // The four values, including any -1, go to FindDisplayMode as read; its result selects the
      // window's display mode.
      Int32 displayMode = YACERuntime.RenderWindow3D.FindDisplayMode((int)windowWidth, (int)windowHeight, (int)windowRateNum, (int)windowRateDenum, this.DisplayStereo);

      m_window3D = new YACERuntime.RenderWindow3D(this.DisplayStereo,
                                                  displayMode,
                                                  (bool)fullscreen,
                                                  m_computer.getSystemHandle(),
                                                  m_discDrive8.getSystemHandle(),
                                                  m_discDrive9.getSystemHandle(),
                                                  m_config3DViews.getSystemHandle());

      m_window3D.WaitWindowReady();

      m_window3D.SetJoystick1(this.SelectedJoystickId1);
      m_window3D.SetJoystick2(this.SelectedJoystickId2);
      m_window3D.SetMouse(this.MouseSupport);

      m_window3D.Notify(m_discDrive8.getSystemHandle(), (int)YACERuntime.EmulationSystem.InfoKey.DriveActive, new IntPtr(this.DiskDrive8Active ? 1 : 0));
      m_window3D.Notify(m_discDrive9.getSystemHandle(), (int)YACERuntime.EmulationSystem.InfoKey.DriveActive, new IntPtr(this.DiskDrive9Active ? 1 : 0));

      // After the window is ready it receives the current joystick, mouse and drive states, and
      // the sound output gets its audio capture handle. CloseRenderWindow resets that handle to 0
      // before disposing the window.
      m_directSound.setAudioCapture(m_window3D.GetAudioCaptureHandle());

      this.CommandLoadPreset3D.UpdateCommand();
      this.CommandSavePreset3D.UpdateCommand();
    }

    /// <summary>
    /// Teardown in reverse order: encoding stops and audio capture is detached before the window is
    /// disposed and the field cleared, then the configuration is saved and render mode switched
    /// off. With no window the call does nothing, which lets both Window_Closing and Window_Closed
    /// call it.
    /// </summary>
    private void CloseRenderWindow()
    {
      if (m_window3D == null) return;

      m_window3D.StopEncoding();
      m_directSound.setAudioCapture(0);

      m_window3D.Dispose();
      m_window3D = null;

      m_config.save();

      m_computer.setRenderMode(false);

      this.CommandLoadPreset3D.UpdateCommand();
      this.CommandSavePreset3D.UpdateCommand();
    }

    public FileSelectManager FileLibrary
    {
      get
      {
        return m_fileSelectManager;
      }
    }

    /// <summary>
    /// Second startup stage. It creates the script and file-select services, starts the computer
    /// and both drives, attaches callbacks, and restores drives, discs, input devices, NTSC,
    /// joysticks, toolbars and MIDI from the configuration. It then starts the MIDI thread, opens
    /// sound and starts the clock, hands start parameters to a worker, and docks the window with
    /// the render window beside it.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      m_scriptInterface = new ScriptInterface();
      m_scriptInterface.AutomationError += m_scriptInterface_AutomationError;

      m_fileSelectManager = new FileSelectManager(this, this.DiskImagePath);
      m_fileSelectManager.OnLoad += m_fileSelectManager_OnLoad;

      this.setGamebaseConfiguration();

      NotifyPropertyChanged("FileLibrary");

      // The MIDI thread is created here but started only after the MIDI devices and modes are
      // configured.
      m_midiStateThread = new Thread(midiStateThread);

      // Fires every second on a pool thread. m_timer_Elapsed marshals each tick to onTimer, which
      // shows per-second frame counts.
      m_timer = new System.Timers.Timer(1000);
      m_timer.Elapsed += m_timer_Elapsed;
      m_timer.Enabled = true;

      // Only the computer joins the clock here. Each drive joins when DiskDrive8Active or
      // DiskDrive9Active turns true, and both start powered off.
      m_clock.addSystem(m_computer);

      m_computer.startComputer();

      m_discDrive8.startDiscDrive();
      m_discDrive9.startDiscDrive();

      m_discDrive8.powerOff();
      m_discDrive9.powerOff();

      // Callbacks are attached after the machines start. From this point frames, info and debug
      // events reach this window.
      m_computer.setRenderer(this);
      m_computer.setCallback(this);
      m_discDrive8.setCallback(this);
      m_discDrive9.setCallback(this);

      bool? active8 = m_config.readBool("DiskDrive8Active");
      bool? active9 = m_config.readBool("DiskDrive9Active");
      int? drive = m_config.readInt("DiskDriveSelected");
      string disk8 = m_config.readString("LastDisk8File");
      string disk9 = m_config.readString("LastDisk9File");
      bool? mouse = m_config.readBool("Mouse1531");

      // Assigning saved values raises the same change handlers the UI does, so powering drives,
      // persisting values and selecting drives all happen in OnPropertyChanged.
      if (active8 != null)
      {
        DiskDrive8Active = (bool)active8;
      }

      if (active9 != null)
      {
        DiskDrive9Active = (bool)active9;
      }

      if (drive != null)
      {
        // Both selections are cleared before the saved one is set, so only the stored drive ends
        // up selected.
        DiskDrive8Selected = false;
        DiskDrive9Selected = false;

        if ((int)drive == 8)
        {
          DiskDrive8Selected = true;
        }
        else if ((int)drive == 9)
        {
          DiskDrive9Selected = true;
        }
      }

      // Discs from the last session are remounted only if their files still exist.
      if (disk8 != null && File.Exists(disk8))
      {
        m_disc8.mount(m_computer, m_discDrive8, disk8);
      }

      if (disk9 != null && File.Exists(disk9))
      {
        m_disc9.mount(m_computer, m_discDrive9, disk9);
      }

      if (mouse != null)
      {
        MouseSupport = (bool)mouse;

        if (m_window3D != null) m_window3D.SetMouse(MouseSupport);
      }

      // Every DirectInput device gets an entry in both joystick lists. A device that fails to open
      // is still kept in m_directInputList and listed as Offline, so list positions stay in step
      // with the entries. Opened devices receive ports 1, 2 and so on in order, until the saved
      // joystick selections below reassign ports.
      Dictionary<Guid, string> directInputs = YACERuntime.DirectInput.QueryDevices();

      int i = 1;
      
      foreach (KeyValuePair<Guid, string> directInput in directInputs)
      {
        YACERuntime.DirectInput device = new YACERuntime.DirectInput();

        if (device.Open(directInput.Key, directInput.Value))
        {
          device.SetJoystickPort(i++);

          m_directInputList.Add(device);

          comboBoxJoystick1.Items.Add(directInput.Value);
          comboBoxJoystick2.Items.Add(directInput.Value);
        }
        else
        {
          m_directInputList.Add(device);

          comboBoxJoystick1.Items.Add(String.Format("{0} - Offline", directInput.Value));
          comboBoxJoystick2.Items.Add(String.Format("{0} - Offline", directInput.Value));
        }
      }

      // NTSC is applied to the clock directly as well as through the property, because the handler
      // runs only on a change and false is the default value.
      bool? ntsc = m_config.readBool("NTSC");

      if (ntsc != null)
      {
        m_clock.setNTSC(m_computer, new YACERuntime.DiscDrive[] { m_discDrive8, m_discDrive9 }, (bool)ntsc);
        this.NTSC = (bool)ntsc;
      }
      else
      {
        m_clock.setNTSC(m_computer, new YACERuntime.DiscDrive[] { m_discDrive8, m_discDrive9 }, false);
        this.NTSC = false;
      }

      // The saved joystick ports go through the property handlers, which release old inputs and
      // assign devices.
      int? joystick1 = m_config.readInt("LastJoystick1");
      int? joystick2 = m_config.readInt("LastJoystick2");

      if (joystick1 != null)
      {
        this.SelectedJoystickId1 = (int)joystick1;
      }

      if (joystick2 != null)
      {
        this.SelectedJoystickId2 = (int)joystick2;
      }
    
      // A 25 ms interval gives about 40 polls a second. As a DispatcherTimer it ticks on the UI
      // thread.
      m_joystickTimer = new System.Windows.Threading.DispatcherTimer();
      m_joystickTimer.Interval = TimeSpan.FromMilliseconds(25);
      m_joystickTimer.Tick += joystickDispatcher_Tick;
      m_joystickTimer.Start();

      bool? scanline = m_config.readBool("ScanlineEffect");

      if (scanline != null)
      {
        this.ScanlineEffect = (bool)scanline;
      }

      bool? viewDisassembler = m_config.readBool("ViewDisassembler");

      if (viewDisassembler != null)
      {
        ViewDisassembler = (bool)viewDisassembler;
      }

      bool? viewLogger = m_config.readBool("ViewLogger");

      if (viewLogger != null)
      {
        ViewLogger = (bool)viewLogger;
      }

      bool? viewToolbarFiles = m_config.readBool("ViewToolbarFiles");

      if (viewToolbarFiles != null)
      {
        ViewToolbarFiles = (bool)viewToolbarFiles;
      }

      bool? viewToolbarSettings = m_config.readBool("ViewToolbarSettings");

      if (viewToolbarSettings != null)
      {
        ViewToolbarSettings = (bool)viewToolbarSettings;
      }

      bool? viewToolbarDiskDrives = m_config.readBool("ViewToolbarDiskDrives");

      if (viewToolbarDiskDrives != null)
      {
        ViewToolbarDiskDrives = (bool)viewToolbarDiskDrives;
      }

      bool? viewToolbarRunControl = m_config.readBool("ViewToolbarRunControl");

      if (viewToolbarRunControl != null)
      {
        ViewToolbarRunControl = (bool)viewToolbarRunControl;
      }

      bool? viewToolbarQuickCommands = m_config.readBool("ViewToolbarQuickCommands");

      if (viewToolbarQuickCommands != null)
      {
        ViewToolbarQuickCommands = (bool)viewToolbarQuickCommands;
      }

      bool? viewToolbarScript = m_config.readBool("ViewToolbarScript");

      if (viewToolbarScript != null)
      {
        ViewToolbarScript = (bool)viewToolbarScript;
      }

      bool? viewToolbarMidi = m_config.readBool("ViewToolbarMidi");

      if (viewToolbarMidi != null)
      {
        ViewToolbarMidi = (bool)viewToolbarMidi;
      }

      bool? viewToolbarJoystick = m_config.readBool("ViewToolbarJoystick");

      if (viewToolbarJoystick != null)
      {
        ViewToolbarJoystick = (bool)viewToolbarJoystick;
      }

      bool? viewToolbarSpeed = m_config.readBool("ViewToolbarSpeed");

      if (viewToolbarSpeed != null)
      {
        ViewToolbarSpeed = (bool)viewToolbarSpeed;
      }

      bool? viewToolbarCapture = m_config.readBool("ViewToolbarCapture");

      if (viewToolbarCapture != null)
      {
        ViewToolbarCapture = (bool)viewToolbarCapture;
      }


      // MIDI
      string midiIn = m_configMidi.readString("ReceiveDevice");
      // The saved names are matched against the wrapper's current device lists below.
      string midiOut = m_configMidi.readString("SendDevice");

      // "-" goes first in both lists, so a list index equals the device index + 1, as
      // OnPropertyChanged expects.
      m_midiInDevices.Add("-");
      m_midiOutDevices.Add("-");

      int midiInIndex = 0;
      int midiOutIndex = 0;

      int midiInNameIndex = 0;
      int midiOutNameIndex = 0;

      string[] midiInDevices = m_midiWrapper.getMiniInDevices();
      string[] midiOutDevices = m_midiWrapper.getMiniOutDevices();

      foreach (string s in midiInDevices)
      {
        m_midiInDevices.Add(s);
      }

      foreach (string s in midiOutDevices)
      {
        m_midiOutDevices.Add(s);
      }

      // Finds the saved device by case-insensitive name; with duplicate names the last match wins.
      // For example, if the saved name is the second input device, midiInIndex becomes 2, and
      // selecting that index opens device 1.
      foreach (string s in midiInDevices)
      {
        if (!string.IsNullOrEmpty(midiIn) && s.Equals(midiIn, StringComparison.OrdinalIgnoreCase))
        {
          midiInIndex = midiInNameIndex + 1;
        }
        midiInNameIndex++;
      }

      foreach (string s in midiOutDevices)
      {
        if (!string.IsNullOrEmpty(midiOut) && s.Equals(midiOut, StringComparison.OrdinalIgnoreCase))
        {
          midiOutIndex = midiOutNameIndex + 1;
        }
        midiOutNameIndex++;
      }

      // A saved device that is no longer listed is not opened. The user is asked instead, and
      // answering No clears the saved name.
      if (midiInIndex > 0)
      {
        SelectedMidiReceiveIndex = midiInIndex;
      }
      else if (!string.IsNullOrEmpty(midiIn))
      {
        MessageBoxResult result = MessageBox.Show(this, string.Format(Properties.Resources.MidiPortActive, midiIn), "MIDI", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
        
        if (result == MessageBoxResult.No)
        {
          m_configMidi.writeString("ReceiveDevice", "");
          m_config.save();
        }
      }

      if (midiOutIndex > 0)
      {
        SelectedMidiSendIndex = midiOutIndex;
      }
      else if (!string.IsNullOrEmpty(midiOut))
      {
        MessageBoxResult result = MessageBox.Show(this, string.Format(Properties.Resources.MidiPortActive, midiOut), "MIDI", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
       
        if (result == MessageBoxResult.No)
        {
          m_configMidi.writeString("SendDevice", "");
          m_config.save();
        }
      }

      string midiMode = m_configMidi.readString("MidiMode");

      if (midiMode == null)
      {
        midiMode = "";
      }

      // Any mode other than Cartridge, including an unset one, selects SID. Its handler already
      // runs setMidiCartConfiguration, and the two calls below apply both configurations again.
      if (midiMode.Equals("Cartridge", StringComparison.OrdinalIgnoreCase))
      {
        MIDIModeCartridge = true;
      }
      else
      {
        MIDIModeSID = true;
      }

      setMidiSidConfiguration();
      setMidiCartConfiguration();

      // Lists the trace modules for the protocol system, which is Systems[0] at this point.
      UpdateTraceModules(this.SelectedSystemProtocol.System);

      if (m_disassemblerWindow != null)
      {
        m_disassemblerWindow.EmulationSystem = this.SelectedSystemControl;
      }

      // The thread starts only now, once the wrapper's ports and modes are set.
      m_midiStateThread.Start();

      if (!m_directSound.open())
      {
        MessageBox.Show(this, Properties.Resources.SoundDeviceError, Properties.Resources.SoundDevice, MessageBoxButton.OK, MessageBoxImage.Hand);
      }

      // The clock starts last, after devices, callbacks and MIDI are ready.
      m_clock.startSystemClock();

      CommandReset.UpdateCommand();
      UpdateRunStates();

      // Start parameters are handled on a pool thread, which waits until the emulation has run a
      // while before loading anything.
      if (App.Parameters != null)
      {
        ThreadPool.QueueUserWorkItem(ProcessStartParameter, App.Parameters);
      }

      // Docks this window at the left edge of its screen's working area at full height, and gives
      // the render window the remaining width to the right. For example, with a 1920-wide working
      // area starting at 0 and this window 400 wide, the render window is placed at x 400 with
      // width 1520.
      var screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
      if (screen != null)
      {
        this.Left = screen.WorkingArea.Left;
        this.Top = screen.WorkingArea.Top;
        this.Height = screen.WorkingArea.Height;

        if (m_window3D != null)
        {
          m_window3D.MoveWindow(screen.WorkingArea.Left + (int)this.Width, screen.WorkingArea.Top, screen.WorkingArea.Width - (int)this.Width, screen.WorkingArea.Height);
        }
      }
    }

    /// <summary>
    /// Handles a load chosen in the file-select manager. State restores a saved state, Memory
    /// injects a program through m_discMem, Drive mounts into the disc of device 8 or 9, Cartridge
    /// mounts into m_discCRT, and Tempate3D loads a preset. Each successful mount injects file
    /// index 0 and shows a hint.
    /// </summary>
    private void m_fileSelectManager_OnLoad(FileSelectManager.LoadType loadType, string fileAndPath, int deviceNumber)
    {
      YACERuntime.Disc disc = null;
      YACERuntime.DiscDrive drive = null;

      // Device numbers other than 8 and 9 leave both drive and disc null; the Memory and Cartridge
      // paths pass that null drive on to mount.
      if (deviceNumber == 8)
      {
        drive = m_discDrive8;
        disc = m_disc8;
      }
      else if (deviceNumber == 9)
      {
        drive = m_discDrive9;
        disc = m_disc9;
      }

      if (loadType == FileSelectManager.LoadType.State)
      {
        loadState(fileAndPath);
      }
      else if (loadType == FileSelectManager.LoadType.Memory)
      {
        if (m_discMem.mount(m_computer, drive, fileAndPath))
        {
          if (m_discMem.getFiles().Count <= 1)
          {
            m_discMem.injectFile(m_computer, 0);
          }
          else
          {
            m_discMem.injectFile(m_computer, 0);
          }

          showHint(null, Properties.Resources.ProgramLoadedHint);
        }

        m_discDriveSelected.setWriteProtection(false);
      }
      else if (loadType == FileSelectManager.LoadType.Drive)
      {
        if (disc.mount(m_computer, drive, fileAndPath))
        {
          if (disc.getFiles().Count <= 1)
          {
            disc.injectFile(m_computer, 0);
          }
          else
          {
            disc.injectFile(m_computer, 0);
          }

          showHint(null, Properties.Resources.ProgramLoadedHint);
        }

        m_discDriveSelected.setWriteProtection(false);
      }
      else if (loadType == FileSelectManager.LoadType.Cartridge)
      {
        if (m_discCRT.mount(m_computer, drive, fileAndPath))
        {
          if (m_discCRT.getFiles().Count <= 1)
          {
            m_discCRT.injectFile(m_computer, 0);
          }
          else
          {
            m_discCRT.injectFile(m_computer, 0);
          }

          showHint(null, Properties.Resources.CartridgeLoadHint);
        }

        m_discDriveSelected.setWriteProtection(false);
      }
      else if (loadType == FileSelectManager.LoadType.Tempate3D)
      {
        if (m_window3D != null) m_window3D.LoadPreset(fileAndPath);
      }

      FocusRenderWindow();
    }

    /// <summary>
    /// Loops until m_shutdown is set, waiting in waitMidiEventState each time. A result with bit 3
    /// (value 8) ends the loop; any other result is posted to onMidiState on the UI thread with
    /// BeginInvoke, so the loop does not wait for the UI.
    /// </summary>
    private void midiStateThread()
    {
      while (m_shutdown == false)
      {
        int result = m_midiWrapper.waitMidiEventState();

        if ((result & 8) != 0)
        {
          break;
        }

        this.Dispatcher.BeginInvoke(new IntDelegate(onMidiState), result);
      }
    }

    /// <summary>
    /// Decodes the state word: bit 0 is MIDISend, bit 1 MIDIReceived, bit 2 MIDIError, and bits 8
    /// to 15 the channel. For example, 0x0503 sets send and receive, clears error and shows channel
    /// "05 ". A channel of 0 leaves the previous text.
    /// </summary>
    private void onMidiState(int midiState)
    {
      this.MIDISend = (midiState & 1) != 0;
      this.MIDIReceived = (midiState & 2) != 0;
      this.MIDIError = (midiState & 4) != 0;

      int midiChannel = (midiState & 0xFF00) >> 8;

      if (midiChannel > 0)
      {
        this.CurrentMidiChannel = String.Format("{0:00} ", midiChannel);
      }
    }

    private delegate void IntDelegate(int i);

    private void m_scriptInterface_AutomationError(string errorMessage)
    {
      MessageBox.Show(this, errorMessage, Properties.Resources.Script, MessageBoxButton.OK, MessageBoxImage.Hand);
    }

    /// <summary>
    /// Parses command-line switches on a pool thread, first polling every 250 ms until the clock
    /// passes 2,700,000 cycles, and giving up if shutdown starts. -f names the file, -i injects it,
    /// -8 or -9 loads it into that drive, and with none of these the file is loaded as a state. -s
    /// sets a server passcode, -p the port, -sp a speed index. Every action runs through
    /// Dispatcher.Invoke.
    /// </summary>
    private void ProcessStartParameter(object context)
    {
      string[] parameters = (string[])context;

      UInt32 cycle = 0;

      while (m_shutdown == false)
      {
        Thread.Sleep(250);

        cycle = m_clock.getCurrentCycle();

        if (cycle > 2700000) break;
      }

      if (m_shutdown == true) return;

      string fileName = null;
      string passcode = null;
      int port = 0;
      int speed = -1;

      bool insert = false;
      bool drive8 = false;
      bool drive9 = false;

      // Switches that take a value consume the next argument only when one exists. For example, -p
      // followed by "x" leaves port at 0, because a failed TryParse writes 0.
      for (int i = 0; i < parameters.Length; i++)
      {
        string parameter = parameters[i];

        if (string.IsNullOrEmpty(parameter)) continue;

        if (parameter.Equals("-f", StringComparison.OrdinalIgnoreCase))
        {
          if ((i + 1) < parameters.Length)
          {
            fileName = parameters[++i];
          }
        }
        else if (parameter.Equals("-i", StringComparison.OrdinalIgnoreCase))
        {
          insert = true;
        }
        else if (parameter.Equals("-8", StringComparison.OrdinalIgnoreCase))
        {
          drive8 = true;
        }
        else if (parameter.Equals("-9", StringComparison.OrdinalIgnoreCase))
        {
          drive9 = true;
        }
        else if (parameter.Equals("-s", StringComparison.OrdinalIgnoreCase))
        {
          if ((i + 1) < parameters.Length)
          {
            passcode = parameters[++i];
          }
        }
        else if (parameter.Equals("-p", StringComparison.OrdinalIgnoreCase))
        {
          if ((i + 1) < parameters.Length)
          {
            int.TryParse(parameters[++i], out port);
          }
        }
        else if (parameter.Equals("-sp", StringComparison.OrdinalIgnoreCase))
        {
          if ((i + 1) < parameters.Length)
          {
            int.TryParse(parameters[++i], out speed);
          }
        }
      }

      // Only one load runs: -i takes precedence over -8, which takes precedence over -9. The shell
      // verbs registered in createFileExtAssociation produce exactly these forms.
      if (!string.IsNullOrEmpty(fileName))
      {
        if (insert)
        {
          this.Dispatcher.Invoke(delegate 
          { 
            injectFile(fileName);
            return true;
          });
        }
        else if (drive8)
        {
          this.Dispatcher.Invoke(delegate
          {
            loadFile(8, fileName);
            return true;
          });
        }
        else if (drive9)
        {
          this.Dispatcher.Invoke(delegate
          {
            loadFile(9, fileName);
            return true;
          });
        }
        else
        {
          this.Dispatcher.Invoke(delegate
          {
            loadState(fileName);
            return true;
          });
        }
      }

      // A passcode starts the server through startServer(port, passcode), which stores the
      // passcode and port and then sets ServerActive.
      if (!string.IsNullOrEmpty(passcode))
      {
        this.Dispatcher.Invoke(delegate
        {
          startServer(port, passcode);
          return true;
        });
      }

      // Speeds outside 0–4 are ignored; -1 is the value left when -sp is absent.
      if (speed >= 0 && speed <= 4)
      {
        this.Dispatcher.Invoke(delegate
        {
          SelectedSpeedIndex = speed;
          return true;
        });
      }
    }

    private void deactivateScript()
    {
      m_scriptInterface.unload();
    }

    /// <summary>
    /// Hides the three user buttons and resets their captions before loading, so an empty or
    /// failing script leaves none visible. Empty text unloads the current script; otherwise load
    /// errors are shown. On success one button is shown per Buttons entry, up to three, and an
    /// empty name falls back to the button's number.
    /// </summary>
    private void activateScript(YACEAutomation.CodeProvider.ScriptLanguage scriptLanguage, string scriptText)
    {
      this.buttonUser1.Visibility = Visibility.Hidden;
      this.buttonUser2.Visibility = Visibility.Hidden;
      this.buttonUser3.Visibility = Visibility.Hidden;

      this.buttonTextUser1.Text = "1";
      this.buttonTextUser2.Text = "2";
      this.buttonTextUser3.Text = "3";

      if (String.IsNullOrEmpty(scriptText))
      {
        m_scriptInterface.unload();
      }
      else
      {
        if (m_scriptInterface.load(scriptLanguage, scriptText, m_clock, m_computer, m_discDrive8, m_discDrive9, this) == false)
        {
          MessageBox.Show(this, m_scriptInterface.getErrors(), "Script", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        else
        {
          string[] buttonNames = m_scriptInterface.Buttons;

          if (buttonNames != null)
          {
            if (buttonNames.Length > 0)
            {
              buttonUser1.Visibility = Visibility.Visible;
              buttonTextUser1.Text = String.IsNullOrEmpty(buttonNames[0]) ? "1" : buttonNames[0];
            }

            if (buttonNames.Length > 1)
            {
              buttonUser2.Visibility = Visibility.Visible;
              buttonTextUser2.Text = String.IsNullOrEmpty(buttonNames[1]) ? "2" : buttonNames[1];
            }

            if (buttonNames.Length > 2)
            {
              buttonUser3.Visibility = Visibility.Visible;
              buttonTextUser3.Text = String.IsNullOrEmpty(buttonNames[2]) ? "3" : buttonNames[2];
            }
          }
        }
      }

    }

    /// <summary>
    /// Mounts a program file with no drive and injects its first entry into memory. This is the -i
    /// start option.
    /// </summary>
    private void injectFile(String fileName)
    {
      if (m_discMem.mount(m_computer, null, fileName))
      {
        if (m_discMem.getFiles().Count <= 1)
        {
          m_discMem.injectFile(m_computer, 0);
        }
        else
        {
          m_discMem.injectFile(m_computer, 0);
        }
      }
    }

    /// <summary>
    /// Loads a disc image for the -8 or -9 start option. The drive is first switched on through
    /// DiskDrive8Active or DiskDrive9Active, which powers it and adds it to the clock; then the
    /// image is mounted and its first file injected. Other drive numbers do nothing.
    /// </summary>
    private void loadFile(int discDriveNumber, string fileName)
    {
      DiscDrive discDrive = null;
      YACERuntime.Disc disc = null;

      if (discDriveNumber == 8)
      {
        disc = m_disc8;
        discDrive = m_discDrive8;

        DiskDrive8Active = true;
      }
      else if (discDriveNumber == 9)
      {
        disc = m_disc9;
        discDrive = m_discDrive9;

        DiskDrive9Active = true;
      }

      if (disc != null && disc.mount(m_computer, discDrive, fileName) == true)
      {
        if (disc.getFiles().Count <= 1)
        {
          disc.injectFile(m_computer, 0);
        }
        else
        {
          disc.injectFile(m_computer, 0);
        }
      }
    }

    /// <summary>
    /// Public overload that loads into the currently selected drive.
    /// </summary>
    public void load(string fileNameAndPath)
    {
      load(m_discDriveSelected, fileNameAndPath);
    }

    /// <summary>
    /// Routes a file by extension. .CRT is mounted and injected as a cartridge, .PRG and .T64 go to
    /// the memory disc, and anything else is mounted into the given drive's disc. For a drive that
    /// is neither 8 nor 9 the disc is null, so only cartridge and program files load.
    /// </summary>
    private void load(YACERuntime.DiscDrive discDrive, string fileNameAndPath)
    {
      YACERuntime.Disc disc = null;

      if (discDrive == m_discDrive8)
      {
        disc = m_disc8;
      }
      else if (discDrive == m_discDrive9)
      {
        disc = m_disc9;
      }

      if (fileNameAndPath.EndsWith(".CRT", StringComparison.OrdinalIgnoreCase))
      {
        m_discCRT.mount(m_computer, discDrive, fileNameAndPath);
        m_discCRT.injectFile(m_computer, 0);

        showHint(null, Properties.Resources.CartridgeLoadHint);
      }
      else if (fileNameAndPath.EndsWith(".PRG", StringComparison.OrdinalIgnoreCase) || fileNameAndPath.EndsWith(".T64", StringComparison.OrdinalIgnoreCase))
      {
        m_discMem.mount(m_computer, discDrive, fileNameAndPath);

        if (m_discMem.getFiles().Count <= 1)
        {
          m_discMem.injectFile(m_computer, 0);
        }
        else
        {
          m_discMem.injectFile(m_computer, 0);
        }

        showHint(null, Properties.Resources.ProgramLoadedHint);
      }
      else if (disc != null)
      {
        if (disc.mount(m_computer, discDrive, fileNameAndPath) == true)
        {
          if (disc.getFiles().Count <= 1)
          {
            disc.injectFile(m_computer, 0);
          }
          else
          {
            disc.injectFile(m_computer, 0);
          }
        }

        showHint(null, Properties.Resources.ProgramLoadedHint);
      }
    }

    /// <summary>
    /// Searches for fileName, which may contain * and ? wildcards, in every folder under
    /// DiskImagePath, and loads the first match into the selected drive. Returns false when nothing
    /// matches.
    /// </summary>
    public bool searchAndLoad(string fileName)
    {
      IEnumerable<string> list = Directory.EnumerateFiles(this.DiskImagePath, fileName, SearchOption.AllDirectories);

      if (list == null) return false;
      if (list.Count() == 0) return false;

      load(m_discDriveSelected, list.First());

      return true;
    }

    /// <summary>
    /// Reports 8, 9 or 0 from m_discDriveSelected. Setting 8 or 9 goes through the selection
    /// properties, so the handler updates the drive and the configuration; other values are
    /// ignored.
    /// </summary>
    public int SelectedDrive
    {
      get
      {
        if (m_discDriveSelected == m_discDrive8) return 8;
        if (m_discDriveSelected == m_discDrive9) return 9;

        return 0;
      }
      set
      {
        if (value == 8)
        {
          this.DiskDrive8Selected = true;
        }
        else if (value == 9)
        {
          this.DiskDrive9Selected = true;
        }
      }
    }

    /// <summary>
    /// This method and the two script loaders below queue their work on the dispatcher and return
    /// at once, so callers on other threads do not touch the UI directly.
    /// </summary>
    public void unloadScript()
    {
      this.Dispatcher.BeginInvoke(new VoidDelegate(unloadScriptSync));
    }

    private void unloadScriptSync()
    {
      m_scriptInterface.unload();
    }

    public void loadScriptCS(string fileNameAndPath)
    {
      this.Dispatcher.BeginInvoke(new StringDelegate(loadScriptCSSync), fileNameAndPath);
    }

    private void loadScriptCSSync(string fileNameAndPath)
    {
      activateScript(YACEAutomation.CodeProvider.ScriptLanguage.CSharp, File.ReadAllText(fileNameAndPath));
    }

    public void loadScriptVB(string fileNameAndPath)
    {
      this.Dispatcher.BeginInvoke(new StringDelegate(loadScriptVBSync), fileNameAndPath);
    }

    public void loadScriptVBSync(string fileNameAndPath)
    {
      activateScript(YACEAutomation.CodeProvider.ScriptLanguage.VBasic, File.ReadAllText(fileNameAndPath));
    }

    /// <summary>
    /// Writes a state file whose Application context holds drive activity and selection, joystick
    /// ports, REU index and MIDI mode, followed by the emulator state from YACE.saveState.
    /// loadState reads the same keys. The context is saved and disposed at the end.
    /// </summary>
    public void saveState(string fileNameAndPath)
    {
      YACERuntime.Configuration context = new YACERuntime.Configuration(fileNameAndPath);
      YACERuntime.Configuration configSave = context.createContext("Application");

      configSave.writeBool("Drive8Active", this.DiskDrive8Active);
      configSave.writeBool("Drive9Active", this.DiskDrive9Active);
      configSave.writeInt("SelectedDrive", this.SelectedDrive);
      configSave.writeInt("SelectedJoystick1", this.SelectedJoystickId1);
      configSave.writeInt("SelectedJoystick2", this.SelectedJoystickId2);
      configSave.writeInt("SelectedREU", this.SelectedREUIndex);

      // SID is written both in SID mode and when neither mode flag is set.
      if (this.MIDIModeSID)
      {
        configSave.writeString("MidiMode", "SID");
      }
      else if (this.MIDIModeCartridge)
      {
        configSave.writeString("MidiMode", "Cartridge");
      }
      else
      {
        configSave.writeString("MidiMode", "SID");
      }

      YACERuntime.YACE.saveState(context, m_computer, m_clock, new YACERuntime.DiscDrive[] { m_discDrive8, m_discDrive9 });

      context.save();
      context.Dispose();
    }

    /// <summary>
    /// Restores a .yace state. The settings in the Application context are applied first through
    /// their properties, so the usual handlers power drives and set joysticks, REU and MIDI mode;
    /// then the emulator state is loaded. m_computer and m_clock are passed by ref so the loader
    /// can replace them, drive file names are refreshed afterwards, and a non-zero result is
    /// reported.
    /// </summary>
    public void loadState(string fileNameAndPath)
    {
      // Path.GetExtension includes the dot, so only names ending in .yace, in any case, pass.
      if (!Path.GetExtension(fileNameAndPath).Equals(".yace", StringComparison.OrdinalIgnoreCase))
      {
        MessageBox.Show(this, Properties.Resources.FileError, Properties.Resources.LoadState, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        return;
      }

      YACERuntime.Configuration context = new YACERuntime.Configuration(fileNameAndPath);
      YACERuntime.Configuration configSave = context.getContext("Application");

      // Keys missing from the file leave the current settings unchanged. A missing or unknown
      // MidiMode selects SID.
      if (configSave != null)
      {
        if (configSave.readBool("Drive8Active") != null)
        {
          this.DiskDrive8Active = (bool)configSave.readBool("Drive8Active");
        }

        if (configSave.readBool("Drive9Active") != null)
        {
          this.DiskDrive9Active = (bool)configSave.readBool("Drive9Active");
        }

        if (configSave.readInt("SelectedDrive") != null)
        {
          this.SelectedDrive = (int)configSave.readInt("SelectedDrive");
        }

        if (configSave.readInt("SelectedJoystick1") != null)
        {
          this.SelectedJoystickId1 = (int)configSave.readInt("SelectedJoystick1");
        }

        if (configSave.readInt("SelectedJoystick2") != null)
        {
          this.SelectedJoystickId2 = (int)configSave.readInt("SelectedJoystick2");
        }

        if (configSave.readInt("SelectedREU") != null)
        {
          this.SelectedREUIndex = (int)configSave.readInt("SelectedREU");
        }

        string midiMode = configSave.readString("MidiMode");

        if (!string.IsNullOrEmpty(midiMode))
        {
          if (midiMode.Equals("SID", StringComparison.OrdinalIgnoreCase))
          {
            this.MIDIModeSID = true;
          }
          else if (midiMode.Equals("Cartridge", StringComparison.OrdinalIgnoreCase))
          {
            this.MIDIModeCartridge = true;
          }
          else
          {
            this.MIDIModeSID = true;
          }
        }
        else
        {
          this.MIDIModeSID = true;
        }

  
      }

      YACERuntime.DiscDrive[] discDrives = new YACERuntime.DiscDrive[] { m_discDrive8, m_discDrive9 };
      // The drive array is built here and passed by ref; the fields m_discDrive8 and m_discDrive9
      // are read again below.
      int result = YACERuntime.YACE.loadState(context, ref m_computer, ref m_clock, ref discDrives);

      context.Dispose();

      // The file properties are refreshed from the drives because the loaded state may hold
      // different discs.
      DiskDrive8FilePath = m_discDrive8.currentDiskFile();
      DiskDrive8File = Path.GetFileName(DiskDrive8FilePath);

      DiskDrive9FilePath = m_discDrive9.currentDiskFile();
      DiskDrive9File = Path.GetFileName(DiskDrive9FilePath);

      if (result != 0)
      {
        MessageBox.Show(this, String.Format(Properties.Resources.StateLoadError, fileNameAndPath, result), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
      }

    }

    private delegate void StringDelegate(string s);
    private delegate void VoidDelegate();

    /// <summary>
    /// Builds YACE_yyyyMMdd_HHmmss.bmp from local time in the document folder. Two captures within
    /// the same second get the same name.
    /// </summary>
    private string CreateBmpFileName()
    {
      DateTime now = DateTime.Now;

      return Path.Combine(m_documentPath, string.Format("YACE_{0:0000}{1:00}{2:00}_{3:00}{4:00}{5:00}.bmp",
        now.Year, now.Month, now.Day,
        now.Hour, now.Minute, now.Second));
    }

    /// <summary>
    /// Starts encoding on a pool task at 1280 by 720 with the further fixed arguments 5 and 1.0,
    /// limited to maxLengthSeconds. The file name is passed without its extension. When the task
    /// ends, successfully or not, UpdateRunStates is posted to the UI thread so the record and stop
    /// buttons reflect IsEncoding.
    /// </summary>
    public void startCapture(string filenameAndPath, int maxLengthSeconds)
    {
      string path = Path.GetDirectoryName(filenameAndPath);
      string name = Path.GetFileNameWithoutExtension(filenameAndPath);

      Task.Run(delegate()
      {
        m_window3D.StartEncoding(path, name, TimeSpan.FromSeconds(maxLengthSeconds), 1280, 720, 5, 1.0);
      }).ContinueWith(delegate(Task t)
      {
        this.Dispatcher.BeginInvoke(new VoidDelegate(UpdateRunStates));
      });
    }

    /// <summary>
    /// Same as the overload above, but always writes to the document folder under the name YACE.
    /// </summary>
    public void startCapture(int maxLengthSeconds)
    {
      Task.Run(delegate()
      {
        m_window3D.StartEncoding(m_documentPath, "YACE", TimeSpan.FromSeconds(maxLengthSeconds), 1280, 720, 5, 1.0);
      }).ContinueWith(delegate(Task t)
      {
        this.Dispatcher.BeginInvoke(new VoidDelegate(UpdateRunStates));
      });
    }

    /// <summary>
    /// Stops encoding on a pool task and then refreshes the commands the same way.
    /// </summary>
    public void stopCapture()
    {
      Task.Run(delegate()
      {
        m_window3D.StopEncoding();
      }).ContinueWith(delegate(Task t)
      {
        this.Dispatcher.BeginInvoke(new VoidDelegate(UpdateRunStates));
      });
    }

    /// <summary>
    /// Stores the command-line passcode and port, keeping the configured values when the passcode
    /// is empty or the port is not positive, then turns the server on through ServerActive.
    /// </summary>
    private void startServer(int port, string passcode)
    {
      if (!string.IsNullOrEmpty(passcode))
      {
        m_configServer.writeString("Password", passcode);
      }

      if (port > 0)
      {
        m_configServer.writeInt("Port", port);
      }

      this.ServerActive = true;
    }

    private delegate void closeWindow();

    /// <summary>
    /// Runs on a pool thread, queued by Window_Closing. It stops the server and timer, detaches
    /// this window as the computer's renderer, stops the clock, the machines, sound and MIDI ports,
    /// disposes the joystick devices, joins the MIDI thread, and finally posts Close.
    /// </summary>
    private void shutdownSystem(object context)
    {
      // Setting m_shutdown ends the MIDI thread's loop and the start-parameter wait.
      m_shutdown = true;

      try
      {
        stopServer();

        if (m_timer != null)
        {
          m_timer.Enabled = false;
          m_timer.Elapsed -= m_timer_Elapsed;
          m_timer.Dispose();
          m_timer = null;
        }

        if (m_computer != null)
        {
          m_computer.run();
          m_computer.setRenderer(null);
        }

        if (m_clock != null) m_clock.stopSystemClock();

        if (m_computer != null) m_computer.stopComputer();
        if (m_discDrive8 != null) m_discDrive8.stopDiscDrive();
        if (m_discDrive9 != null) m_discDrive9.stopDiscDrive();
        if (m_directSound != null) m_directSound.close();
        if (m_midiWrapper != null)
        {
          m_midiWrapper.stopSend();
          m_midiWrapper.stopReceive();
        }

        if (m_joystickTimer != null) m_joystickTimer.Stop();

        foreach (YACERuntime.DirectInput device in m_directInputList)
        {
          device.Dispose();
        }

        m_directInputList.Clear();

        if (m_midiStateThread != null)
        {
          m_midiStateThread.Join();
          m_midiStateThread = null;
        }
      }
      catch (Exception)
      {
        return;
      }

      // Clearing m_shutdown before posting Close leaves only m_closing set, so Window_Closing lets
      // that second close go through.
      m_shutdown = false;

      this.Dispatcher.BeginInvoke(new closeWindow(this.Close));
    }

    /// <summary>
    /// On the first close it cancels, shows the wait text, and tears down the UI-side pieces
    /// (render window, file manager, trace, disassembler, VIC and keyboard windows) before handing
    /// the rest to shutdownSystem on a pool thread. Once m_closing is set, every later close is let
    /// through, including the one shutdownSystem posts.
    /// </summary>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (m_closing || m_shutdown) return;

      this.StatusText = "Please wait for shutdown...";
      m_closing = true;

      // Cancelling keeps the window open while the worker stops the emulation.
      e.Cancel = true;

      CloseRenderWindow();

      if (m_fileSelectManager != null)
      {
        m_fileSelectManager.OnLoad -= m_fileSelectManager_OnLoad;
        m_fileSelectManager.Dispose();
        m_fileSelectManager = null;
      }

      if (m_traceWindow != null)
      {
        m_traceWindow.Destroy();
        m_traceWindow = null;
      }

      if (m_disassemblerWindow != null)
      {
        m_disassemblerWindow.Destroy();
        m_disassemblerWindow = null;
      }

      if (m_vicWindow != null) m_vicWindow.Close();
      if (m_keyboardWindow != null) m_keyboardWindow.Close();

      ThreadPool.QueueUserWorkItem(this.shutdownSystem);
    }

    /// <summary>
    /// Final cleanup after the window has closed. It disposes the configuration, script interface,
    /// discs, clock, drives, computer, sound and MIDI wrappers.
    /// </summary>
    private void Window_Closed(object sender, EventArgs e)
    {
      CloseRenderWindow();

      m_config.Dispose();

      if (m_scriptInterface != null) m_scriptInterface.Dispose();

      if (m_disc8 != null) m_disc8.Dispose();
      if (m_disc9 != null) m_disc9.Dispose();
      if (m_discMem != null) m_discMem.Dispose();
      if (m_discCRT != null) m_discCRT.Dispose();
      if (m_clock != null) m_clock.Dispose();
      if (m_discDrive8 != null) m_discDrive8.Dispose();
      if (m_discDrive9 != null) m_discDrive9.Dispose();
      if (m_computer != null) m_computer.Dispose();
      if (m_directSound != null) m_directSound.Dispose();
      if (m_midiWrapper != null) m_midiWrapper.Dispose();

      // The runtime is shut down only after every object created from it has been disposed.
      YACE.shutdown();
    }

    /// <summary>
    /// Timer callback on a pool thread. Invoke runs onTimer on the UI thread and waits for it to
    /// finish.
    /// </summary>
    private void m_timer_Elapsed(object sender, ElapsedEventArgs e)
    {
      this.Dispatcher.Invoke(new Action(onTimer));
    }

    /// <summary>
    /// Runs once per second. It shows the byte at address 25 of each drive's memory as that drive's
    /// sector, and the frames received and displayed in the past second. The performance bar is
    /// colored by frames received: 42 or more green, 31–41 yellow, 26–30 orange, 25 or fewer red.
    /// Both counters are then zeroed so the next tick counts a fresh second.
    /// </summary>
    private void onTimer()
    {
      if (m_closing) return;

      CurrentSector8 = string.Format("{0:00}", m_discDrive8.readMemory(25));
      CurrentSector9 = string.Format("{0:00}", m_discDrive9.readMemory(25));

      labelFPS.Content = string.Format("{0:00} {1:00}", m_videoFramesReceived, m_videoFramesDisplayed);
      CurrentSpeed = m_videoFramesReceived;

      if (m_videoFramesReceived >= 42)
      {
        progressBarPerformance.Foreground = Brushes.Green;
      }
      else if (m_videoFramesReceived > 30)
      {
        progressBarPerformance.Foreground = Brushes.Yellow;
      }
      else if (m_videoFramesReceived > 25)
      {
        progressBarPerformance.Foreground = Brushes.Orange;
      }
      else
      {
        progressBarPerformance.Foreground = Brushes.Red;
      }

      m_videoFramesReceived = m_videoFramesDisplayed = 0;
    }

    /// <summary>
    /// UI-thread handler for debug events queued by ICallback.debug. Events from a source with no
    /// SystemData entry are dropped.
    /// </summary>
    private void onDebug(YACERuntime.EmulationSystem system, YACERuntime.ICallback.DebugState debuggerState, int address, int rasterline, int rasterCycle, string reason, string message)
    {
      SystemData systemData = Systems.Where(s => s.System == system).FirstOrDefault();

      if (systemData == null) return;

      // On a break, the system's view moves to the break address and its CPU registers are
      // captured before any window shows it.
      if (debuggerState == YACERuntime.ICallback.DebugState.Break)
      {
        systemData.SelectAddress(address);
        systemData.SetCurrentRegisters(system.getRegistersCPU());
      }

      if (m_disassemblerWindow != null)
      {
        // With DisassembleOnBreak on, a break opens the disassembler and points it at the breaking
        // system. Every debug event, break or not, is forwarded to the disassembler.
        if (this.DisassembleOnBreak && debuggerState == YACERuntime.ICallback.DebugState.Break)
        {
          ViewDisassembler = true;

          if (m_disassemblerWindow.EmulationSystem != systemData)
          {
            m_disassemblerWindow.EmulationSystem = systemData;
          }
        }

        m_disassemblerWindow.Debug(systemData, debuggerState, address, rasterline, rasterCycle, reason, message);
      }

      if (debuggerState == YACERuntime.ICallback.DebugState.Break)
      {
        // Making the breaking system the control target raises OnPropertyChanged, which refreshes
        // the run commands. The script's break callback receives the SystemData name: C64, 1541-8
        // or 1541-9.
        SelectedSystemControl = systemData;
        m_scriptInterface.fireBreak(systemData.Name, address, rasterline, rasterCycle, reason, message);

        // Raster positions go to the 3D and VIC windows only for breaks of the computer.
        if (system as YACERuntime.Computer != null && m_window3D != null)
        {
          m_window3D.OnDebugBreak(rasterline, rasterCycle);
        }

        if (system as YACERuntime.Computer != null && m_vicWindow != null && m_vicWindow.IsLoaded)
        {
          m_vicWindow.DebugBreak(rasterline, rasterCycle);
        }
      }
      
      UpdateRunStates();
    }

    /// <summary>
    /// Turns info events from drive 8 or 9 into status properties, script notifications and hints.
    /// Events from other sources are not handled here; the render window already received every
    /// event in the callback.
    /// </summary>
    private void onInfo(IntPtr source, int key, IntPtr data)
    {
      if (source == m_discDrive8.getSystemHandle())
      {
        switch ((YACERuntime.EmulationSystem.InfoKey)key)
        {
          case YACERuntime.EmulationSystem.InfoKey.DriveTrack:
            {
              // Track values: 255 shows " - ". Otherwise the shown number is value / 2 + 1, and
              // odd values get a "#" suffix. For example, 34 shows "18 " and 35 shows "18#".
              int track = data.ToInt32();

              if (track == 255)
              {
                CurrentTrack8 = " - ";
              }
              else if ((track & 0x1) != 0)
              {
                CurrentTrack8 = string.Format("{0:00}#", (track / 2) + 1);
              }
              else
              {
                CurrentTrack8 = string.Format("{0:00} ", (track / 2) + 1);
              }

              m_scriptInterface.fireInfo("1541-8", ScriptBase.InfoType.DriveTrack, track);
            }
            break;
          case YACERuntime.EmulationSystem.InfoKey.DriveLED:
            {
              bool ledState = data.ToInt32() != 0;
              DriveLED8 = ledState;
              m_scriptInterface.fireInfo("1541-8", ScriptBase.InfoType.DriveLED, ledState);
            }
            break;
          case YACERuntime.EmulationSystem.InfoKey.DriveMotor:
            {
              bool motorState = data.ToInt32() != 0;
              DriveMotor8 = motorState;
              m_scriptInterface.fireInfo("1541-8", ScriptBase.InfoType.DriveMotor, motorState);
            }
            break;
          case YACERuntime.EmulationSystem.InfoKey.DiskModified:
            {
              bool discState = data.ToInt32() != 0;
              DriveDisc8 = discState;
              m_scriptInterface.fireInfo("1541-8", ScriptBase.InfoType.DiscModified, discState);

              showHint(null, Properties.Resources.DiscModifiedHint, 8);
            }
            break;
          // Non-zero data reads the new file from the drive; zero means the drive is empty and the
          // Empty resource text becomes the path. That path is stored as LastDisk8File, and
          // Window_Loaded remounts it only if File.Exists accepts it. The eject and empty commands
          // are refreshed.
          case YACERuntime.EmulationSystem.InfoKey.DiskChanged:
            {
              if (data.ToInt32() != 0)
              {
                DiskDrive8FilePath = m_discDrive8.currentDiskFile();
                DiskDrive8File = Path.GetFileName(DiskDrive8FilePath);
              }
              else
              {
                DiskDrive8FilePath = Properties.Resources.Empty;
                DiskDrive8File = "-";
              }

              m_scriptInterface.fireInfo("1541-8", ScriptBase.InfoType.DiscChanged, DiskDrive8FilePath);
              m_config.writeString("LastDisk8File", DiskDrive8FilePath);
              m_config.save();

              CommandEjectDisk.UpdateCommand();
              CommandEmptyDisk.UpdateCommand();

              showHint(null, Properties.Resources.DiscChangedHint, 8);
            }
            break;
        }

      }
      else if (source == m_discDrive9.getSystemHandle())
      {
        switch ((YACERuntime.EmulationSystem.InfoKey)key)
        {
          case YACERuntime.EmulationSystem.InfoKey.DriveTrack:
            {
              int track = data.ToInt32();

              if (track == 255)
              {
                CurrentTrack9 = " - ";
              }
              else if ((track & 0x1) != 0)
              {
                CurrentTrack9 = string.Format("{0:00}#", (track / 2) + 1);
              }
              else
              {
                CurrentTrack9 = string.Format("{0:00} ", (track / 2) + 1);
              }

              m_scriptInterface.fireInfo("1541-9", ScriptBase.InfoType.DriveTrack, track);
            }
            break;
          case YACERuntime.EmulationSystem.InfoKey.DriveLED:
            {
              bool ledState = data.ToInt32() != 0;
              DriveLED9 = ledState;
              m_scriptInterface.fireInfo("1541-9", ScriptBase.InfoType.DriveLED, ledState);
            }
            break;
          case YACERuntime.EmulationSystem.InfoKey.DriveMotor:
            {
              bool motorState = data.ToInt32() != 0;
              DriveMotor9 = motorState;
              m_scriptInterface.fireInfo("1541-9", ScriptBase.InfoType.DriveMotor, motorState);
            }
            break;
          case YACERuntime.EmulationSystem.InfoKey.DiskModified:
            {
              bool discState = data.ToInt32() != 0;
              DriveDisc9 = discState;
              m_scriptInterface.fireInfo("1541-9", ScriptBase.InfoType.DiscModified, discState);

              showHint(null, Properties.Resources.DiscModifiedHint, 9);
            }
            break;

          case YACERuntime.EmulationSystem.InfoKey.DiskChanged:
            {
              if (data.ToInt32() != 0)
              {
                DiskDrive9FilePath = m_discDrive9.currentDiskFile();
                DiskDrive9File = Path.GetFileName(DiskDrive9FilePath);
              }
              else
              {
                DiskDrive9FilePath = Properties.Resources.Empty;
                DiskDrive9File = "-";
              }

              m_scriptInterface.fireInfo("1541-9", ScriptBase.InfoType.DiscChanged, DiskDrive9FilePath);
              m_config.writeString("LastDisk9File", DiskDrive9FilePath);
              m_config.save();

              CommandEjectDisk.UpdateCommand();
              CommandEmptyDisk.UpdateCommand();

              showHint(null, Properties.Resources.DiscChangedHint, 9);
            }
            break;
        }
      }
    }

    /// <summary>
    /// Shows up to three overlay lines on the emulated screen after 0.2 s: slot 1 at y 212 for the
    /// optional message, slot 2 at y 220 for the formatted text, and slot 3 at y 228 for text
    /// beyond 40 characters. All three slots are cleared first, and cleared again 5 s later
    /// regardless of what they show by then.
    /// </summary>
    private void showHint(string message, string format, params object[] data)
    {
      Task.Delay(TimeSpan.FromSeconds(0.2)).ContinueWith(t =>
        {
          m_computer.remOverlay(1);
          m_computer.remOverlay(2);
          m_computer.remOverlay(3);

          if (!String.IsNullOrEmpty(message))
          {
            m_computer.addOverlay(1, 127, 212, 1, m_computer.stringToRomChar(message));
          }

          string text = string.Format(format, data);
          string secondLine = null;

          // Text longer than 40 characters is split. For example, a 50-character text puts its
          // first 40 characters in slot 2 and the remaining 10 in slot 3.
          if (text.Length > 40)
          {
            secondLine = text.Substring(40);
            text = text.Substring(0, 40);
          }

          m_computer.addOverlay(2, 127, 220, 1, m_computer.stringToRomChar(text));

          if (secondLine != null)
          {
            m_computer.addOverlay(3, 127, 228, 1, m_computer.stringToRomChar(secondLine));
          }

          Task.Delay(TimeSpan.FromSeconds(5.0)).ContinueWith(t2 =>
            {
              m_computer.remOverlay(1);
              m_computer.remOverlay(2);
              m_computer.remOverlay(3);
            });
        });
    }

    /// <summary>
    /// Maps the native source handle to its system object and queues onDebug on the dispatcher. An
    /// unknown handle is queued with a null system, which onDebug drops when it finds no matching
    /// SystemData.
    /// </summary>
    void YACERuntime.ICallback.debug(IntPtr source, YACERuntime.ICallback.DebugState debuggerState, int address, int rasterline, int rasterCycle, string reason, string message)
    {
      if (source == m_discDrive8.getSystemHandle())
      {
        this.Dispatcher.BeginInvoke(new Action<YACERuntime.EmulationSystem, YACERuntime.ICallback.DebugState, int, int, int, string, string>(onDebug), m_discDrive8, debuggerState, address, rasterline, rasterCycle, reason, message);
      }
      else if (source == m_discDrive9.getSystemHandle())
      {
        this.Dispatcher.BeginInvoke(new Action<YACERuntime.EmulationSystem, YACERuntime.ICallback.DebugState, int, int, int, string, string>(onDebug), m_discDrive9, debuggerState, address, rasterline, rasterCycle, reason, message);
      }
      else if (source == m_computer.getSystemHandle())
      {
        this.Dispatcher.BeginInvoke(new Action<YACERuntime.EmulationSystem, YACERuntime.ICallback.DebugState, int, int, int, string, string>(onDebug), m_computer, debuggerState, address, rasterline, rasterCycle, reason, message);
      }
      else
      {
        this.Dispatcher.BeginInvoke(new Action<YACERuntime.EmulationSystem, YACERuntime.ICallback.DebugState, int, int, int, string, string>(onDebug), null, debuggerState, address, rasterline, rasterCycle, reason, message);
      }
    }

    /// <summary>
    /// The render window is notified directly in the callback, and the UI update is queued. Copying
    /// m_window3D into a local means the null check and the call use the same reference even if the
    /// field is cleared in the meantime.
    /// </summary>
    void YACERuntime.ICallback.info(IntPtr source, int key, IntPtr data)
    {
      RenderWindow3D window3D = m_window3D;
      if (window3D != null) window3D.Notify(source, key, data);

      this.Dispatcher.BeginInvoke(new Action<IntPtr, int, IntPtr>(onInfo), source, key, data);
    }

    /// <summary>
    /// Trace lines go straight to the trace window without dispatching, again through a local copy
    /// of the field. With no trace window they are dropped.
    /// </summary>
    void YACERuntime.ICallback.trace(IntPtr source, sbyte level, String systemName, String moduleName, Int32 cycle, Int32 opCodePointer, String message)
    {
      TraceWindow traceWindow = m_traceWindow;
      if (traceWindow != null)
      {
        traceWindow.Trace(source, level, systemName, moduleName, cycle, opCodePointer, message);
      }
    }

    void YACERuntime.ICallback.frameStart(IntPtr source, IntPtr context)
    {

    }

    /// <summary>
    /// Counts frames received and queues onFrameEnd, which counts frames displayed. onTimer shows
    /// both counts side by side. Nothing is counted once closing has begun.
    /// </summary>
    void YACERuntime.ICallback.frameEnd(IntPtr source, IntPtr context, int width, int height, IntPtr sourceBuffer, int backColor)
    {
      if (m_closing) return;

      m_videoFramesReceived++;

      this.Dispatcher.BeginInvoke(new Action<IntPtr, int, int, int>(onFrameEnd), sourceBuffer, width, height, backColor);
    }

    void YACERuntime.ICallback.frameLine(IntPtr source, IntPtr context, int line, int width, IntPtr sourceBuffer)
    {

    }

    /// <summary>
    /// Runs on the UI thread for each queued frame and fires the script's frame callback.
    /// </summary>
    private void onFrameEnd(IntPtr sourceBuffer, int width, int height, int backColor)
    {
      if (m_closing) return;

      m_videoFramesDisplayed++;

      m_scriptInterface.fireFrameEnd();
    }

    public bool frameCrop(IntPtr source, IntPtr context, ref int firstLine, ref int lastLine, ref int firstX, ref int lastX, ref bool scanLineEffect)
    {
      int border = 16;

      firstLine = border;
      lastLine = 312 - border;
      firstX = 70 + border;
      lastX = 494 - border;

      scanLineEffect = m_scanlineEffect;

      return true;
    }


    /// <summary>
    /// Reads the server settings, defaulting to port 8080, autopause off, TCP buffer 0 and no-delay
    /// off. A missing password, or one shorter than 4 characters, is refused with a message and
    /// ServerActive is reset. An open failure also resets ServerActive.
    /// </summary>
    private void startServer()
    {
      string password = m_configServer.readString("Password");
      Int32? port = m_configServer.readInt("Port");
      bool? autopause = m_configServer.readBool("Autopause");
      Int32? tcpBuffer = m_configServer.readInt("TCPBuffer");
      bool? tcpNoDelay = m_configServer.readBool("TCPNoDelay");

      if (port == null)
      {
        port = 8080;
      }

      if (autopause == null)
      {
        autopause = false;
      }

      if (tcpBuffer == null)
      {
        tcpBuffer = 0;
      }

      if (tcpNoDelay == null)
      {
        tcpNoDelay = false;
      }

      if (string.IsNullOrEmpty(password))
      {
        MessageBox.Show(this, Properties.Resources.SetPassword, "Server", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        this.ServerActive = false;
        return;
      }

      if (password.Length < 4)
      {
        MessageBox.Show(this, Properties.Resources.PasswordMinimum, "Server", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        this.ServerActive = false;
        return;
      }


      // Any running server is closed before a new RemoteServer opens on all IPv4 interfaces, so at
      // most one is held in m_remoteServer.
      stopServer();

      m_remoteServer = new YACERuntime.RemoteServer(m_computer, m_clock, m_discDrive8, m_discDrive9);

      if (!m_remoteServer.open((int)port, "0.0.0.0", password, (bool)autopause, (int)tcpBuffer, (bool)tcpNoDelay))
      {
        MessageBox.Show(this, Properties.Resources.FailedOpenServer, "TCP Server", MessageBoxButton.OK, MessageBoxImage.Hand);
        this.ServerActive = false;
      }
    }

    /// <summary>
    /// Closes and disposes the server if one exists, so it can be called whether or not a server is
    /// running.
    /// </summary>
    private void stopServer()
    {
      if (m_remoteServer == null) return;

      m_remoteServer.close();
      m_remoteServer.Dispose();
      m_remoteServer = null;
    }

    /// <summary>
    /// Emulation objects created in Window_Initialized. m_discDriveSelected refers to drive 8 or 9
    /// and is the target of loads that name no drive.
    /// </summary>
    private YACERuntime.Clock m_clock;
    private YACERuntime.Computer m_computer;
    private YACERuntime.DiscDrive m_discDrive8;
    private YACERuntime.DiscDrive m_discDrive9;
    private YACERuntime.DiscDrive m_discDriveSelected;
    private YACERuntime.FileLibraryWrapper m_fileLibrary;
    /// <summary>
    /// Root configuration and its child contexts. Writes to any context are persisted by
    /// m_config.save().
    /// </summary>
    private YACERuntime.Configuration m_config;
    private YACERuntime.Configuration m_configServer;
    private YACERuntime.Configuration m_configRom;
    private YACERuntime.Configuration m_configMidi;
    private YACERuntime.Configuration m_configGamebase;
    private YACERuntime.Configuration m_config3D;
    private YACERuntime.Configuration m_config3DViews;
    private YACERuntime.Configuration m_config3DMono;
    private YACERuntime.Configuration m_config3DStereo;
    private YACERuntime.Configuration m_configLog;
    /// <summary>
    /// Disc holders for drive 8, drive 9, cartridges and memory-injected programs, all bound to the
    /// clock.
    /// </summary>
    private YACERuntime.Disc m_disc8;
    private YACERuntime.Disc m_disc9;
    private YACERuntime.Disc m_discCRT;
    private YACERuntime.Disc m_discMem;

    /// <summary>
    /// Per-second frame counters. received is incremented in frameEnd and displayed in onFrameEnd;
    /// onTimer shows and resets both.
    /// </summary>
    private int m_videoFramesDisplayed;
    private int m_videoFramesReceived;
    /// <summary>
    /// Copy of ScanlineEffect that frameCrop returns.
    /// </summary>
    private bool m_scanlineEffect;
    /// <summary>
    /// Set by Window_Closing. Frame handlers and onTimer skip their work once it is set.
    /// </summary>
    private bool m_closing;

    private Thread m_midiStateThread;


    private System.Timers.Timer m_timer;
    private TraceWindow m_traceWindow;
    private DisassemblerWindow m_disassemblerWindow;
    private VICWindow m_vicWindow;
    private KeyboardWindow m_keyboardWindow;
    private String m_documentPath;
    private DispatcherTimer m_joystickTimer;
    private AudioPlayerWrapper m_directSound;
    private MIDIReceiverWrapper m_midiWrapper;
    private FileSelectManager m_fileSelectManager;
    private RemoteServer m_remoteServer;
    private ScriptInterface m_scriptInterface;
    private RenderWindow3D m_window3D;
    /// <summary>
    /// True while shutdownSystem runs. It ends the MIDI thread and start-parameter loops.
    /// </summary>
    private bool m_shutdown;
    /// <summary>
    /// Set while showMessage has a message box open.
    /// </summary>
    private bool m_messageBoxOpen;

    /// <summary>
    /// Template written as Default.cs at every start. It defines a Script class derived from
    /// ScriptBase with empty overrides for the callbacks this window fires (onStart, onStop,
    /// onBreak, onInfo, onButton, onFrameEnd) and two sample button names.
    /// </summary>
    private static string s_scriptEmpty = "using System;\r\nusing YACEAutomation;\r\n\r\npublic class Script : ScriptBase\r\n{\r\n    //\r\n    // Called when the script is created\r\n    //\r\n    public Script()\r\n    {\r\n    }\r\n\r\n    //\r\n    // Called when the script was loaded\r\n    //\r\n    public override void onStart()\r\n    {\r\n        // Global.BreakCycle = Global.Cycle + 2000000;\r\n    }\r\n\r\n    //\r\n    // Called when the script will be unloaded\r\n    //\r\n    public override void onStop()\r\n    {\r\n        // C64.clearBreakpoint(0xEA81);\r\n    }\r\n\r\n    //\r\n    // Called when the debugger enters a break condition\r\n    //\r\n    // system: C64, Drive8, Drive9\r\n    // address: Current CPU opcode address\r\n    // rasterline: 0-311\r\n    // rasterCycle: 0-129 (half cycles)\r\n    // reason: Operation, MemoryRead, MemoryWrite, Rasterline, Frame, Cycle, User or Save\r\n    //\r\n    // To get more informations call the properties of C64, Drive8, Drive9 or Global object\r\n    //\r\n    public override void onBreak(string system, int address, int rasterline, int rasterCycle, string reason, string message)\r\n    {\r\n        //App.showMessage(MessageFormat.Info, MessageChoose.Ok, \"Break\",reason);\r\n        //Global.BreakCycle = Global.Cycle + 2000000;\r\n    }\r\n\r\n    // Called when a system info occured\r\n    // This callback delivers informations about diverse state e.g. like current track number of disc drive\r\n    // system: Name of the system, that triggered the breakpoint. (C64, 1541-8, 1541-9)\r\n    // infoType: Enumeration 'InfoType' with one of this values: Undefined,DriveTrack,DriveLED,DriveMotor,DiscModified,DiscChanged\r\n    // infoData: Value according to the 'infoType'. Can be int (e.g. track number or bool e.g. LED on or off)\r\n    public override void onInfo(string system, InfoType infoType, object infoData)\r\n    {\r\n        // App.showMessage(MessageFormat.Info, MessageChoose.Ok, \"Info\",string.Format(\"{0}: {1} = {2}\", system, infoType, infoData));\r\n    }\r\n\r\n    //\r\n    // Called when a user button is pressed\r\n    //\r\n    // The buttonIndex is 0, 1 or 2.\r\n    //\r\n    public override void onButton(int buttonIndex)\r\n    {\r\n        //App.SelectedDrive = 9;\r\n        //C64.createSnapshot(\"i:\\\\temp\\\\test.bmp\");\r\n        //App.showMessage(MessageFormat.Info, MessageChoose.Ok, \"Note\",string.Format(\"Button {0} pressed\", buttonIndex));\r\n        //App.startCapture(30);\r\n    }\r\n\r\n    //\r\n    // Called when a frame was rendered\r\n    //\r\n    public override void onFrameEnd()\r\n    {\r\n    }\r\n\r\n    //\r\n    // Return the names of the user buttons (maximum 3)\r\n    //\r\n    // Setting a name to null, hides the button.\r\n    //\r\n    public override string[] Buttons\r\n    {\r\n        get\r\n        {\r\n            return (new string[]{\"Test1\",\"Test2\"});\r\n        }\r\n    }\r\n\r\n}";

    public int SelectedJoystickId1
    {
      get
      {
        return (int)GetValue(SelectedJoystickId1Property);
      }
      set
      {
        SetValue(SelectedJoystickId1Property, value);
      }
    }

    public int SelectedJoystickId2
    {
      get
      {
        return (int)GetValue(SelectedJoystickId2Property);
      }
      set
      {
        SetValue(SelectedJoystickId2Property, value);
      }
    }

    /// <summary>
    /// Both ports default to 0, meaning no source.
    /// </summary>
    public static readonly DependencyProperty SelectedJoystickId1Property = DependencyProperty.Register("SelectedJoystickId1", typeof(int), typeof(MainWindow), new PropertyMetadata(0));
    public static readonly DependencyProperty SelectedJoystickId2Property = DependencyProperty.Register("SelectedJoystickId2", typeof(int), typeof(MainWindow), new PropertyMetadata(0));

    public bool ViewLogger
    {
      get
      {
        return (bool)GetValue(ViewLoggerProperty);
      }
      set
      {
        SetValue(ViewLoggerProperty, value);
      }
    }

    public bool ViewDisassembler
    {
      get
      {
        return (bool)GetValue(ViewDisassemblerProperty);
      }
      set
      {
        SetValue(ViewDisassemblerProperty, value);
      }
    }

    public bool ViewToolbarFiles
    {
      get
      {
        return (bool)GetValue(ViewToolbarFilesProperty);
      }
      set
      {
        SetValue(ViewToolbarFilesProperty, value);
      }
    }

    public bool ViewToolbarRunControl
    {
      get
      {
        return (bool)GetValue(ViewToolbarRunControlProperty);
      }
      set
      {
        SetValue(ViewToolbarRunControlProperty, value);
      }
    }

    public bool ViewToolbarQuickCommands
    {
      get
      {
        return (bool)GetValue(ViewToolbarQuickCommandsProperty);
      }
      set
      {
        SetValue(ViewToolbarQuickCommandsProperty, value);
      }
    }

    public bool ViewToolbarDiskDrives
    {
      get
      {
        return (bool)GetValue(ViewToolbarDiskDrivesProperty);
      }
      set
      {
        SetValue(ViewToolbarDiskDrivesProperty, value);
      }
    }

    public bool ViewToolbarSettings
    {
      get
      {
        return (bool)GetValue(ViewToolbarSettingsProperty);
      }
      set
      {
        SetValue(ViewToolbarSettingsProperty, value);
      }
    }

    public bool ViewToolbarMidi
    {
      get
      {
        return (bool)GetValue(ViewToolbarMidiProperty);
      }
      set
      {
        SetValue(ViewToolbarMidiProperty, value);
      }
    }

    public bool ViewToolbarScript
    {
      get
      {
        return (bool)GetValue(ViewToolbarScriptProperty);
      }
      set
      {
        SetValue(ViewToolbarScriptProperty, value);
      }
    }

    public bool ViewToolbarSpeed
    {
      get
      {
        return (bool)GetValue(ViewToolbarSpeedProperty);
      }
      set
      {
        SetValue(ViewToolbarSpeedProperty, value);
      }
    }

    public bool ViewToolbarJoystick
    {
      get
      {
        return (bool)GetValue(ViewToolbarJoystickProperty);
      }
      set
      {
        SetValue(ViewToolbarJoystickProperty, value);
      }
    }

    public bool ViewToolbarCapture
    {
      get
      {
        return (bool)GetValue(ViewToolbarCaptureProperty);
      }
      set
      {
        SetValue(ViewToolbarCaptureProperty, value);
      }
    }

    /// <summary>
    /// Logger and disassembler visibility default to off. Every toolbar defaults to shown except
    /// Settings.
    /// </summary>
    public static readonly DependencyProperty ViewLoggerProperty = DependencyProperty.Register("ViewLogger", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    public static readonly DependencyProperty ViewDisassemblerProperty = DependencyProperty.Register("ViewDisassembler", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    public static readonly DependencyProperty ViewToolbarFilesProperty = DependencyProperty.Register("ViewToolbarFiles", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));
    public static readonly DependencyProperty ViewToolbarRunControlProperty = DependencyProperty.Register("ViewToolbarRunControl", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));
    public static readonly DependencyProperty ViewToolbarQuickCommandsProperty = DependencyProperty.Register("ViewToolbarQuickCommands", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));
    public static readonly DependencyProperty ViewToolbarDiskDrivesProperty = DependencyProperty.Register("ViewToolbarDiskDrives", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));
    public static readonly DependencyProperty ViewToolbarSettingsProperty = DependencyProperty.Register("ViewToolbarSettings", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    public static readonly DependencyProperty ViewToolbarMidiProperty = DependencyProperty.Register("ViewToolbarMidi", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));
    public static readonly DependencyProperty ViewToolbarScriptProperty = DependencyProperty.Register("ViewToolbarScript", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));
    public static readonly DependencyProperty ViewToolbarSpeedProperty = DependencyProperty.Register("ViewToolbarSpeed", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));
    public static readonly DependencyProperty ViewToolbarJoystickProperty = DependencyProperty.Register("ViewToolbarJoystick", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));
    public static readonly DependencyProperty ViewToolbarCaptureProperty = DependencyProperty.Register("ViewToolbarCapture", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));

    // set when this copy has started a new one and shuts down
    public bool Restarting
    {
      get;
      private set;
    }

    /// <summary>
    /// Bound to the server toggle. OnPropertyChanged starts or stops the server when it changes.
    /// </summary>
    public bool ServerActive
    {
      get
      {
        return (bool)GetValue(ServerActiveProperty);
      }
      set
      {
        SetValue(ServerActiveProperty, value);
      }
    }

    public static readonly DependencyProperty ServerActiveProperty = DependencyProperty.Register("ServerActive", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

    /// <summary>
    /// Stereo render mode. Changing it rebuilds the render window when the window's current mode
    /// differs.
    /// </summary>
    public bool DisplayStereo
    {
      get
      {
        return (bool)GetValue(DisplayStereoProperty);
      }
      set
      {
        SetValue(DisplayStereoProperty, value);
      }
    }

    public static readonly DependencyProperty DisplayStereoProperty = DependencyProperty.Register("DisplayStereo", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

    /// <summary>
    /// Set once in Window_Initialized from HasStereoscopicDisplay.
    /// </summary>
    public bool DisplayStereoAvailable
    {
      get
      {
        return (bool)GetValue(DisplayStereoAvailableProperty);
      }
      set
      {
        SetValue(DisplayStereoAvailableProperty, value);
      }
    }

    public static readonly DependencyProperty DisplayStereoAvailableProperty = DependencyProperty.Register("DisplayStereoAvailable", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

    /// <summary>
    /// Refreshes the COM registration of the effects assembly and associates file types with this
    /// executable for the current user: .yace maps to YACE, .d64 and .g64 to YACE.Disk, .t64 and
    /// .prg to YACE.Prg. Each class gets an icon and shell verbs that launch the executable with
    /// the matching switches, and a shell extension entry is written under .yace in
    /// HKEY_CLASSES_ROOT. Failures after the COM step propagate to the constructor's catch.
    /// </summary>
    private void createFileExtAssociation(string appPath)
    {
      try
      {
        RegistrationServices regasm = new RegistrationServices();

        Assembly effectsAssembly = typeof(CRTEffect).Assembly;

        // The assembly is unregistered first and registered again only if it has registrable
        // types. SetCodeBase records the assembly's file location. Errors in this step are ignored
        // so the associations below are still written.
        regasm.UnregisterAssembly(effectsAssembly);

        Type[] types = regasm.GetRegistrableTypesInAssembly(effectsAssembly);
        if (types != null && types.Length > 0)
        {
          regasm.RegisterAssembly(effectsAssembly, AssemblyRegistrationFlags.SetCodeBase);
        }
      }
      catch (Exception)
      {
        
      }

      // CreateSubKey opens an existing key or creates a new one. Its result is discarded here and
      // the key is reopened writable with OpenSubKey(name, true).
      RegistryKey hkcu_software = Registry.CurrentUser.OpenSubKey("Software", true);

      hkcu_software.CreateSubKey("Classes");

      RegistryKey hkcu_software_classes = hkcu_software.OpenSubKey("Classes", true);

      hkcu_software_classes.CreateSubKey(".yace");
      RegistryKey hkcu_software_classes_yaceSubKey = hkcu_software_classes.OpenSubKey(".yace", true);
      hkcu_software_classes_yaceSubKey.SetValue("", "YACE");
      hkcu_software_classes_yaceSubKey.Close();

      // Writes a shell extension entry for .yace, using the two class identifiers exactly as
      // given.
      RegistryKey hkcr_yace = Registry.ClassesRoot.CreateSubKey(".yace");
      RegistryKey hkcr_yace_shellex = hkcr_yace.CreateSubKey("shellex");
      RegistryKey hkcr_yace_shellex_icon = hkcr_yace_shellex.CreateSubKey("{E357FCCD-A995-4576-B01F-234630154E96}");
      hkcr_yace_shellex_icon.SetValue("", "{97B42F3F-DFB6-4D4A-AF91-C2AFDA688417}");
      hkcr_yace_shellex_icon.Close();
      hkcr_yace_shellex.Close();
      hkcr_yace.Close();

      hkcu_software_classes.CreateSubKey(".d64");
      RegistryKey hkcu_software_classes_d64Key = hkcu_software_classes.OpenSubKey(".d64", true);
      hkcu_software_classes_d64Key.SetValue("", "YACE.Disk");
      hkcu_software_classes_d64Key.Close();

      hkcu_software_classes.CreateSubKey(".g64");
      RegistryKey hkcu_software_classes_g64Key = hkcu_software_classes.OpenSubKey(".g64", true);
      hkcu_software_classes_g64Key.SetValue("", "YACE.Disk");
      hkcu_software_classes_g64Key.Close();

      hkcu_software_classes.CreateSubKey(".t64");
      RegistryKey hkcu_software_classes_t64Key = hkcu_software_classes.OpenSubKey(".t64", true);
      hkcu_software_classes_t64Key.SetValue("", "YACE.Prg");
      hkcu_software_classes_t64Key.Close();

      hkcu_software_classes.CreateSubKey(".prg");
      RegistryKey hkcu_software_classes_prgKey = hkcu_software_classes.OpenSubKey(".prg", true);
      hkcu_software_classes_prgKey.SetValue("", "YACE.Prg");
      hkcu_software_classes_prgKey.Close();

      // Verbs: YACE opens with -f, which ProcessStartParameter loads as a state; YACE.Disk offers
      // open with -8 -f and drive9 with -9 -f; YACE.Prg opens with -i -f to inject the program.
      RegisterClass(appPath, hkcu_software_classes, "YACE", new List<ShellCommand>() 
      { new ShellCommand("open", "", "-f")});

      RegisterClass(appPath, hkcu_software_classes, "YACE.Disk", new List<ShellCommand>() 
      { new ShellCommand("open", "Open with YACE in Drive 8", "-8 -f"), 
        new ShellCommand("drive9", "Open with YACE in Drive 9", "-9 -f")});
      
      RegisterClass(appPath, hkcu_software_classes, "YACE.Prg", new List<ShellCommand>()
      { new ShellCommand("open", "Open with YACE", "-i -f") });
 
      hkcu_software_classes.Close();
      hkcu_software.Close();
    }

    /// <summary>
    /// Creates classesKey\className with DefaultIcon set to YACE64.ico beside the executable, plus
    /// one shell\&lt;verb&gt;\command per entry. Each verb key's default value is its menu text,
    /// and the command is the executable path, the verb's switches and the quoted file placeholder.
    /// </summary>
    static void RegisterClass(String appPath, RegistryKey classesKey, String className, IEnumerable<ShellCommand> shellCommands)
    {
      string appParentPath = System.IO.Path.GetDirectoryName(appPath);

      classesKey.CreateSubKey(className);
      RegistryKey classKey = classesKey.OpenSubKey(className, true);

      classKey.CreateSubKey("DefaultIcon");
      RegistryKey iconKey = classKey.OpenSubKey("DefaultIcon", true);
      iconKey.SetValue("", System.IO.Path.Combine(appParentPath, "YACE64.ico"));
      iconKey.Close();

      classKey.CreateSubKey("shell");
      RegistryKey shellKey = classKey.OpenSubKey("shell", true);

      foreach (ShellCommand shellCommand in shellCommands)
      {
        shellKey.CreateSubKey(shellCommand.Name);
        RegistryKey openKey = shellKey.OpenSubKey(shellCommand.Name, true);
        openKey.SetValue("", shellCommand.Description);
        
        openKey.CreateSubKey("command");
        RegistryKey commandKey = openKey.OpenSubKey("command", true);
        // For example, the drive9 verb produces: executable path, then -9 -f, then "%1".
        commandKey.SetValue("", appPath + " " + shellCommand.Parameter + " \"%1\"");
        commandKey.Close();
        openKey.Close();
      }

      shellKey.Close();
      classKey.Close();
    }

    /// <summary>
    /// Forwards presses and releases from the on-screen keyboard window to the computer.
    /// </summary>
    void key_OnButton(object sender, KeyboardButtonEvent e)
    {
      m_computer.setKeyboard(e.ButtonDown, e.KeyCode);
    }

    public bool DiskDrive8Selected
    {
      get
      {
        return (bool)GetValue(DiskDrive8SelectedProperty);
      }
      set
      {
        SetValue(DiskDrive8SelectedProperty, value);
      }
    }

    public bool DiskDrive9Selected
    {
      get
      {
        return (bool)GetValue(DiskDrive9SelectedProperty);
      }
      set
      {
        SetValue(DiskDrive9SelectedProperty, value);
      }
    }

    public bool DiskDrive8Active
    {
      get
      {
        return (bool)GetValue(DiskDrive8ActiveProperty);
      }
      set
      {
        SetValue(DiskDrive8ActiveProperty, value);
      }
    }

    public bool DiskDrive9Active
    {
      get
      {
        return (bool)GetValue(DiskDrive9ActiveProperty);
      }
      set
      {
        SetValue(DiskDrive9ActiveProperty, value);
      }
    }

    public string DiskDrive8File
    {
      get
      {
        return (string)GetValue(DiskDrive8FileProperty);
      }
      set
      {
        SetValue(DiskDrive8FileProperty, value);
      }
    }

    public string DiskDrive9File
    {
      get
      {
        return (string)GetValue(DiskDrive9FileProperty);
      }
      set
      {
        SetValue(DiskDrive9FileProperty, value);
      }
    }

    public string DiskDrive8FilePath
    {
      get
      {
        return (string)GetValue(DiskDrive8FilePathProperty);
      }
      set
      {
        SetValue(DiskDrive8FilePathProperty, value);
      }
    }

    public string DiskDrive9FilePath
    {
      get
      {
        return (string)GetValue(DiskDrive9FilePathProperty);
      }
      set
      {
        SetValue(DiskDrive9FilePathProperty, value);
      }
    }

    public string CurrentMidiChannel
    {
      get
      {
        return (string)GetValue(CurrentMidiChannelProperty);
      }
      set
      {
        SetValue(CurrentMidiChannelProperty, value);
      }
    }

    public bool MIDIReceived
    {
      get
      {
        return (bool)GetValue(MIDIReceivedProperty);
      }
      set
      {
        SetValue(MIDIReceivedProperty, value);
      }
    }

    public bool MIDISend
    {
      get
      {
        return (bool)GetValue(MIDISendProperty);
      }
      set
      {
        SetValue(MIDISendProperty, value);
      }
    }

    public bool MIDIError
    {
      get
      {
        return (bool)GetValue(MIDIErrorProperty);
      }
      set
      {
        SetValue(MIDIErrorProperty, value);
      }
    }

    public bool MIDIModeSID
    {
      get
      {
        return (bool)GetValue(MIDIModeSIDProperty);
      }
      set
      {
        SetValue(MIDIModeSIDProperty, value);
      }
    }

    public bool MIDIModeCartridge
    {
      get
      {
        return (bool)GetValue(MIDIModeCartridgeProperty);
      }
      set
      {
        SetValue(MIDIModeCartridgeProperty, value);
      }
    }

    private void buttonDemo_Click(object sender, RoutedEventArgs e)
    {
      m_directSound.demoSound();
    }

    private void sliderDemo_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      m_directSound.demoValue((int)e.NewValue);
    }

    public bool NTSC
    {
      get
      {
        return (bool)GetValue(NTSCProperty);
      }
      set
      {
        SetValue(NTSCProperty, value);
      }
    }

    public bool ScanlineEffect
    {
      get
      {
        return (bool)GetValue(ScanlineEffectProperty);
      }
      set
      {
        SetValue(ScanlineEffectProperty, value);
      }
    }

    public bool MouseSupport
    {
      get
      {
        return (bool)GetValue(MouseSupportProperty);
      }
      set
      {
        SetValue(MouseSupportProperty, value);
      }
    }

    public bool DisassembleOnBreak
    {
      get
      {
        return (bool)GetValue(DisassembleOnBreakProperty);
      }
      set
      {
        SetValue(DisassembleOnBreakProperty, value);
      }
    }

    public int CurrentSpeed
    {
      get
      {
        return (int)GetValue(CurrentSpeedProperty);
      }
      set
      {
        SetValue(CurrentSpeedProperty, value);
      }
    }

    public string StatusText
    {
      get
      {
        return (string)GetValue(StatusTextProperty);
      }
      set
      {
        SetValue(StatusTextProperty, value);
      }
    }

    #region Control property vaildation

    /// <summary>
    /// Drive 8 starts selected and both drives start inactive. File names and paths start empty.
    /// </summary>
    public static readonly DependencyProperty DiskDrive8SelectedProperty = DependencyProperty.Register("DiskDrive8Selected", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));
    public static readonly DependencyProperty DiskDrive9SelectedProperty = DependencyProperty.Register("DiskDrive9Selected", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

    public static readonly DependencyProperty DiskDrive8ActiveProperty = DependencyProperty.Register("DiskDrive8Active", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    public static readonly DependencyProperty DiskDrive9ActiveProperty = DependencyProperty.Register("DiskDrive9Active", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

    public static readonly DependencyProperty DiskDrive8FileProperty = DependencyProperty.Register("DiskDrive8File", typeof(string), typeof(MainWindow), new PropertyMetadata(""));
    public static readonly DependencyProperty DiskDrive9FileProperty = DependencyProperty.Register("DiskDrive9File", typeof(string), typeof(MainWindow), new PropertyMetadata(""));

    public static readonly DependencyProperty DiskDrive8FilePathProperty = DependencyProperty.Register("DiskDrive8FilePath", typeof(string), typeof(MainWindow), new PropertyMetadata(""));
    public static readonly DependencyProperty DiskDrive9FilePathProperty = DependencyProperty.Register("DiskDrive9FilePath", typeof(string), typeof(MainWindow), new PropertyMetadata(""));

    public static readonly DependencyProperty CurrentMidiChannelProperty = DependencyProperty.Register("CurrentMidiChannel", typeof(string), typeof(MainWindow), new PropertyMetadata(""));
    public static readonly DependencyProperty MIDIReceivedProperty = DependencyProperty.Register("MIDIReceived", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    public static readonly DependencyProperty MIDISendProperty = DependencyProperty.Register("MIDISend", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    public static readonly DependencyProperty MIDIErrorProperty = DependencyProperty.Register("MIDIError", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    /// <summary>
    /// Both MIDI mode flags start false. The first assignment of either makes them complementary.
    /// </summary>
    public static readonly DependencyProperty MIDIModeSIDProperty = DependencyProperty.Register("MIDIModeSID", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    public static readonly DependencyProperty MIDIModeCartridgeProperty = DependencyProperty.Register("MIDIModeCartridge", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

    public static readonly DependencyProperty NTSCProperty = DependencyProperty.Register("NTSC", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    public static readonly DependencyProperty ScanlineEffectProperty = DependencyProperty.Register("ScanlineEffect", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    public static readonly DependencyProperty MouseSupportProperty = DependencyProperty.Register("MouseSupport", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

    /// <summary>
    /// DisassembleOnBreak starts true, so a break opens the disassembler unless the saved setting
    /// says otherwise.
    /// </summary>
    public static readonly DependencyProperty DisassembleOnBreakProperty = DependencyProperty.Register("DisassembleOnBreak", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));

    public static readonly DependencyProperty CurrentSpeedProperty = DependencyProperty.Register("CurrentSpeed", typeof(int), typeof(MainWindow), new PropertyMetadata(0));
    public static readonly DependencyProperty StatusTextProperty = DependencyProperty.Register("StatusText", typeof(string), typeof(MainWindow), new PropertyMetadata(""));
    #endregion

    private void menuHelp_Click(object sender, RoutedEventArgs e)
    {
      Process.Start(new ProcessStartInfo("http://www.emulator-home.example"));
      e.Handled = true;
    }

    /// <summary>
    /// Created on first use and reused afterwards. Its Closed handler clears the field so the next
    /// click builds a fresh window. It shares the Continue and Step commands with the toolbar.
    /// </summary>
    private void menuVICWindow_Click(object sender, RoutedEventArgs e)
    {
      if (m_vicWindow == null)
      {
        m_vicWindow = new VICWindow(m_computer, CommandContinue, CommandStep);
        m_vicWindow.Owner = this;
        m_vicWindow.Closed += delegate { m_vicWindow = null; };
      }
      m_vicWindow.Show();
      m_vicWindow.Activate();
    }

    /// <summary>
    /// The keyboard window follows the same reuse pattern, and its key events go to key_OnButton.
    /// </summary>
    private void menuKeyboard_Click(object sender, RoutedEventArgs e)
    {
      if (m_keyboardWindow == null)
      {
        m_keyboardWindow = new KeyboardWindow(key_OnButton);
        m_keyboardWindow.Owner = this;
        m_keyboardWindow.Closed += delegate { m_keyboardWindow = null; };
      }
      m_keyboardWindow.Show();
      m_keyboardWindow.Activate();
    }

    private void menuInfo_Click(object sender, RoutedEventArgs e)
    {
      InfoWindow window = new InfoWindow();
      window.Owner = this;
      window.ShowDialog();
    }

    /// <summary>
    /// The three user buttons call the script's button callback with index 0, 1 or 2.
    /// </summary>
    private void buttonUser1_Click(object sender, RoutedEventArgs e)
    {
      this.m_scriptInterface.fireButton(0);
    }

    private void buttonUser2_Click(object sender, RoutedEventArgs e)
    {
      this.m_scriptInterface.fireButton(1);
    }

    private void buttonUser3_Click(object sender, RoutedEventArgs e)
    {
      this.m_scriptInterface.fireButton(2);
    }


    /// <summary>
    /// Shows a modal message box for a script and maps the answer back. A call made while another
    /// box is open returns Ignored at once. Unlisted formats show no icon and unlisted choices use
    /// OK only.
    /// </summary>
    public YACEAutomation.MessageResult showMessage(YACEAutomation.MessageFormat messageFormat, YACEAutomation.MessageChoose messageChoose, String caption, String message)
    {
      if (m_messageBoxOpen) return MessageResult.Ignored;

      MessageBoxResult result = MessageBoxResult.None;
      MessageBoxImage image = MessageBoxImage.None;
      MessageBoxButton button = MessageBoxButton.OK;

      switch (messageFormat)
      {
        case YACEAutomation.MessageFormat.Info: image = System.Windows.MessageBoxImage.Asterisk; break;
        case YACEAutomation.MessageFormat.Warning: image = System.Windows.MessageBoxImage.Exclamation; break;
        case YACEAutomation.MessageFormat.Error: image = System.Windows.MessageBoxImage.Hand; break;
      }

      switch (messageChoose)
      {
        case YACEAutomation.MessageChoose.Ok: button = System.Windows.MessageBoxButton.OK; break;
        case YACEAutomation.MessageChoose.OkCancel: button = System.Windows.MessageBoxButton.OKCancel; break;
        case YACEAutomation.MessageChoose.YesNo: button = System.Windows.MessageBoxButton.YesNo; break;
      }

      m_messageBoxOpen = true; // Show block further execution. This lead to the problem, that other script events are initiated

      result = MessageBox.Show(this, message, caption, button, image);

      m_messageBoxOpen = false;

      // OK, Cancel, Yes and No map one to one; any other result gives None.
      switch (result)
      {
        case MessageBoxResult.OK: return YACEAutomation.MessageResult.Ok;
        case MessageBoxResult.Cancel: return YACEAutomation.MessageResult.Cancel;
        case MessageBoxResult.Yes: return YACEAutomation.MessageResult.Yes;
        case MessageBoxResult.No: return YACEAutomation.MessageResult.No;
      }

      return YACEAutomation.MessageResult.None;
    }

    /// <summary>
    /// Maps the checked radio button to a speed index. The setter then checks the same button,
    /// which is already checked and raises no further event.
    /// </summary>
    private void radioButtonSpeed_Checked(object sender, RoutedEventArgs e)
    {
      if (sender == radioButtonSpeed10) SelectedSpeedIndex = 0;
      if (sender == radioButtonSpeed25) SelectedSpeedIndex = 1;
      if (sender == radioButtonSpeed50) SelectedSpeedIndex = 2;
      if (sender == radioButtonSpeed100) SelectedSpeedIndex = 3;
      if (sender == radioButtonSpeedMax) SelectedSpeedIndex = 4; 
    }
    /// <summary>
    /// A double-click in the command list sends the selected quick command, just as the button
    /// does.
    /// </summary>
    private void listBoxCommands_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      CommandSendText.Execute(null);
    }
    #region TraceModuleControl

    /// <summary>
    /// The level choices offered for each trace module, filled in the constructor.
    /// </summary>
    public List<YACERuntime.TraceModule.TraceModuleLevel> TraceLevels
    {
      get
      {
        return (List<YACERuntime.TraceModule.TraceModuleLevel>)GetValue(TraceLevelsProperty);
      }
      set
      {
        SetValue(TraceLevelsProperty, value);
      }
    }

    public ObservableCollection<YACERuntime.TraceModule> TraceModuleList
    {
      get
      {
        return (ObservableCollection<YACERuntime.TraceModule>)GetValue(TraceModuleListProperty);
      }
      set
      {
        SetValue(TraceModuleListProperty, value);
      }
    }

    public static readonly DependencyProperty TraceLevelsProperty = DependencyProperty.Register("TraceLevels", typeof(List<YACERuntime.TraceModule.TraceModuleLevel>), typeof(MainWindow), new PropertyMetadata(new List<YACERuntime.TraceModule.TraceModuleLevel>()));
    public static readonly DependencyProperty TraceModuleListProperty = DependencyProperty.Register("TraceModuleList", typeof(ObservableCollection<YACERuntime.TraceModule>), typeof(MainWindow), new PropertyMetadata(null));

    #endregion

    #region GetDriveFromParameter

    /// <summary>
    /// Resolves a command parameter to a drive. The strings "8" and "9" select those drives; null,
    /// blank, non-string, non-numeric or other numbers fall back to the selected drive. For
    /// example, "9" gives drive 9 and "10" gives the selected drive.
    /// </summary>
    private YACERuntime.DiscDrive GetDriveFromParameter(object driveParameter)
    {
      YACERuntime.DiscDrive drive = m_discDriveSelected;

      if (!string.IsNullOrWhiteSpace(driveParameter as String))
      {
        int driveNumber = 0;

        if (int.TryParse(driveParameter.ToString(), out driveNumber))
        {
          if (driveNumber == 8)
          {
            drive = m_discDrive8;
          }
          else if (driveNumber == 9)
          {
            drive = m_discDrive9;
          }
        }
      }

      return drive;
    }
    #endregion
    #region LogPath

    /// <summary>
    /// Stored in the Logging context. It returns empty before m_configLog exists and null while the
    /// value was never set, which is when Window_Initialized fills in the default Logs folder.
    /// </summary>
    public string LogPath
    {
      get
      {
        if (m_configLog == null) return "";
        return m_configLog.readString("LogPath");
      }
      set
      {
        string path = value;

        // A trailing backslash is appended when missing. The value is then saved, the folder
        // created and the three per-system log paths announced.
        if (!path.EndsWith("\\")) path += "\\";

        m_configLog.writeString("LogPath", path);
        m_config.save();

        if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);

        NotifyPropertyChanged("LogPath");
        NotifyPropertyChanged("LogPathC64");
        NotifyPropertyChanged("LogPath15418");
        NotifyPropertyChanged("LogPath15419");
      }
    }

    /// <summary>
    /// Per-system log files inside LogPath: log-C64.log, log-1541-8.log and log-1541-9.log.
    /// </summary>
    public string LogPathC64
    {
      get
      {
        if (LogPath == null) return "";
        return Path.Combine(LogPath, "log-C64.log");
      }
    }

    public string LogPath15418
    {
      get
      {
        if (LogPath == null) return "";
        return Path.Combine(LogPath, "log-1541-8.log");
      }
    }

    public string LogPath15419
    {
      get
      {
        if (LogPath == null) return "";
        return Path.Combine(LogPath, "log-1541-9.log");
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged for the plain properties that bindings watch: LogPath, its three
    /// derived paths, and FileLibrary.
    /// </summary>
    private void NotifyPropertyChanged(String propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    private void hyperlinkLogFiles_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      Process.Start(new ProcessStartInfo(e.Uri.ToString()));
    }

    #endregion

    /// <summary>
    /// Runs the file manager's navigate command on a double-click when that command allows it.
    /// </summary>
    private void LibraryListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (m_fileSelectManager != null && m_fileSelectManager.CommandNavigate.CanExecute(null))
      {
        m_fileSelectManager.CommandNavigate.Execute(null);
      }
    }

    /// <summary>
    /// Opens the current library folder, root path combined with relative path, through the shell.
    /// </summary>
    private void hyperlinkLibraryPath_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      if (m_fileSelectManager != null)
      {
        string path = Path.Combine(m_fileSelectManager.CurrentRootPath, m_fileSelectManager.CurrentRelativePath);

        Process.Start(new ProcessStartInfo(path));
      }
    }


    /// <summary>
    /// Returns keyboard focus to the render window; most command handlers end with this call.
    /// </summary>
    private void FocusRenderWindow()
    {
      m_window3D.Focus();
    }



  }


}
