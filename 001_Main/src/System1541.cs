/*
 * Exposes a 1541 disc drive to scripts: ejecting or inserting an empty disc, power on and off,
 * write protection, reading the current disc file name and saving the disc as G64. Each member
 * forwards to the DiscDrive. The inherited SystemBase members add CPU, memory, breakpoint and
 * trace access for the same drive. The snippet templates fill {0} with Drive8 and with Drive9, so
 * GetCodes yields one example per drive.
 */
using System;
using System.Linq;
using YACERuntime;
using System.CodeDom.Compiler;


namespace YACEAutomation
{
    /// <summary>
    /// System Object: Hardware objects
    /// </summary>
    [Serializable()]
    [ScriptElement("Discdrive 1541")]
    public class System1541 : SystemBase
    {
        /// <summary>
        /// The same object handed to the base constructor as its EmulationSystem, kept here with
        /// its drive-specific type so the disc calls can be made.
        /// </summary>
        [NonSerialized]
        private DiscDrive m_drive = null;

        public System1541(DiscDrive drive):base(drive) 
        {
            m_drive = drive;
        }

        [ScriptElement("Removes the disc from the drive")]
        [ScriptElementCode("{0}.Eject();", "Drive8|Drive9")]
        public void Eject()
        {
            m_drive.ejectDisk();
        }

        [ScriptElement("Inserts an empty (unformatted) disc into drive")]
        [ScriptElementCode("{0}.Empty();", "Drive8|Drive9")]
        public void Empty()
        {
            m_drive.insertEmptyDisc();
        }

        [ScriptElement("Gets the filename of the currently inserted disc file")]
        [ScriptElementCode("string discFile = {0}.DiscFile;", "Drive8|Drive9")]
        [ScriptElementParam("", "string: Name and path of the disc file")]
        public string DiscFile
        {
            // Forwards the drive's own answer unchanged.
            get { return m_drive.currentDiskFile(); }
        }

        [ScriptElement("Turns the drive off")]
        [ScriptElementCode("{0}.powerOff();", "Drive8|Drive9")]
        public void powerOff()
        {
            m_drive.powerOff();
        }

        [ScriptElement("Turns the drive on")]
        [ScriptElementCode("{0}.powerOn();", "Drive8|Drive9")]
        public void powerOn()
        {
            m_drive.powerOn();
        }

        [ScriptElement("Sets or clears the write protection of the disc")]
        [ScriptElementCode("{0}.WriteProtection = true;", "Drive8|Drive9")]
        public bool WriteProtection
        {
            // Write-only, so scripts can set protection but cannot read it back.
            set { m_drive.setWriteProtection(value); }
         }

        [ScriptElement("Saves the current disc to a G64 file")]
        [ScriptElementCode("{0}.saveDisc(\"State\");", "Drive8|Drive9")]
        [ScriptElementParam("g64FileNameAndPath", "Name of the filename and the path, file will always be overriden")]
        public void saveDisc(string g64FileNameAndPath)
        {
            // The path goes to the drive unchanged; no extension or existence check is made here.
            m_drive.saveDiscG64(g64FileNameAndPath);
        }
    }
}
