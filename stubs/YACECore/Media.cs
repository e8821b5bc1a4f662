// Stand-in for the native 1541 mechanics and file library of the YACE engine: LED, motor and head track reported
// while a drive reads, and the library that holds the machine it serves and its disc image folder.
using System.Collections.Generic;

namespace YACERuntime
{
    internal static class DriveMechanics
    {
        // motor and LED on, the head over each track in turn (as the half-track number the 1541 steps to), then off
        public static void Access(CoreDrive drive, IEnumerable<int> tracks)
        {
            if (!drive.PowerOn) return;
            drive.RaiseInfo(EmulationSystem.InfoKey.DriveMotor, 1);
            drive.RaiseInfo(EmulationSystem.InfoKey.DriveLED, 1);
            int head = -1;
            foreach (int track in tracks)
                if (track != head) drive.RaiseInfo(EmulationSystem.InfoKey.DriveTrack, ((head = track) - 1) * 2);
            drive.RaiseInfo(EmulationSystem.InfoKey.DriveLED, 0);
            drive.RaiseInfo(EmulationSystem.InfoKey.DriveMotor, 0);
        }
    }

    internal class CoreFileLibrary
    {
        public CoreComputer Computer;
        public CoreDrive Drive8, Drive9;
        public string DiskImagePath;
    }

    internal static unsafe partial class NativeMethods
    {
        // the native FileLibrary holds the handle of its state
        internal static FileLibrary* createFileLibrary(ulong hComputer, ulong hDrive8, ulong hDrive9, string diskImagePath)
        {
            FileLibrary* library = (FileLibrary*)Module1.@new(sizeof(ulong));
            *(ulong*)library = Handles.Add(new CoreFileLibrary { Computer = computer(hComputer), Drive8 = drive(hDrive8), Drive9 = drive(hDrive9), DiskImagePath = diskImagePath });
            return library;
        }

        internal static void destructFileLibrary(FileLibrary* library) { Handles.Remove(*(ulong*)library); }
    }
}
