/*
 * Compiles a user script in a separate AppDomain, creates its "Script" class as a ScriptBase, and
 * forwards emulator events to it. load wraps the clock, the computer, both drives and the app
 * callback in automation objects, then LoadScript compiles the script, creates it and calls init
 * with those wrappers. onStart fires only when all of this succeeds. Each fire method does nothing
 * when no script is loaded, and turns an exception thrown by the script into an AutomationError
 * event instead of letting it escape. unload and Dispose call onStop and then unload the domain.
 * CheckScript compiles only, in a temporary domain, and leaves the instance untouched.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Security.Policy;
using System.Text;

namespace TalvaTec
{
    public class ScriptInterface : IDisposable
    {
        #region member
        YACEAutomation.SystemApp m_systemApp;
        YACEAutomation.SystemGlobal m_systemGlobal;
        YACEAutomation.SystemC64 m_systemC64;
        YACEAutomation.System1541 m_drive8;
        YACEAutomation.System1541 m_drive9;
        YACEAutomation.ScriptBase m_scriptBase;
        /// <summary>
        /// Holds the loaded script's code while the script runs. It is non-null only between a
        /// successful LoadScript and unload.
        /// </summary>
        AppDomain m_scriptDomain;
        /// <summary>
        /// Null after success or unload. After a failed LoadScript it holds either the compiler
        /// output or one entry made up here.
        /// </summary>
        CompilerError[] m_compilerErrors;
        YACEAutomation.CodeProvider.ScriptLanguage m_scriptLanguage;
        static readonly string s_automationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "YACEAutomation.dll");

        public delegate void AutomationErrorDelegate(string errorMessage);
        public event AutomationErrorDelegate AutomationError;
        #endregion member

        #region properties
        public CompilerError[] Errors
        {
            get
            {
                return m_compilerErrors;
            }
        }
        /// <summary>
        /// Returns false when the array is null or empty.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                if (null == m_compilerErrors)
                {
                    return false;
                }
                return m_compilerErrors.Length > 0;
            }
        }
        #endregion properties

        #region implementation
        /// <summary>
        /// Calls unload first so the previous script receives onStop and its domain is released.
        /// The wrappers are built before LoadScript because init passes them to the new script. On
        /// false, the reasons are available from Errors and getErrors.
        /// </summary>
        public bool load(
            YACEAutomation.CodeProvider.ScriptLanguage scriptLanguage,
            string scriptText,
            YACERuntime.Clock clock,
            YACERuntime.Computer computer,
            YACERuntime.DiscDrive drive8,
            YACERuntime.DiscDrive drive9,
            YACEAutomation.ISystemAppCallback systemAppCallback)
        {
            unload();
            m_scriptLanguage = scriptLanguage;
            m_systemApp = new YACEAutomation.SystemApp(systemAppCallback);
            m_systemGlobal = new YACEAutomation.SystemGlobal(clock, computer, new YACERuntime.DiscDrive[] { drive8, drive9 });
            m_systemC64 = new YACEAutomation.SystemC64(computer);
            m_drive8 = new YACEAutomation.System1541(drive8);
            m_drive9 = new YACEAutomation.System1541(drive9);
           
            if (!LoadScript(scriptText))
            {
                return false;
            }
            // CompilerError
            if (null != m_compilerErrors &&
                m_compilerErrors.Length > 0)
            {
                return false;
            }

            fireStart();
            return true;
        }

        /// <summary>
        /// onStop must run before the reference is cleared, because fireStop returns early when
        /// m_scriptBase is null. Clearing the errors here also discards those from a failed load.
        /// </summary>
        public void unload()
        {
            if (null != m_scriptBase)
            {
                fireStop();
                m_scriptBase = null;
            }
            if (m_scriptDomain != null)
            {
                AppDomain.Unload(m_scriptDomain);
                m_scriptDomain = null;
            }
            m_compilerErrors = null;
        }

        /// <summary>
        /// Returns the script's result, or null with no script loaded. On an exception it returns
        /// the exception's message text as the result.
        /// </summary>
        public object fireScript()
        {
            if (null == m_scriptBase)
            {
                return null;
            }
            try
            {
                return m_scriptBase.onScript();
            }
            catch (Exception ex)
            {
                sendAutomationError(ex.Message);
                return ex.Message;
            }
        }
        public void fireStart()
        {
            if (null == m_scriptBase)
            {
                return;
            }
            try
            {
                m_scriptBase.onStart();
            }
            catch (Exception ex)
            {
                sendAutomationError(ex.Message);
            }
        }
        public void fireStop()
        {
            if (null == m_scriptBase)
            {
                return;
            }
            try
            {
                m_scriptBase.onStop();
            }
            catch (Exception ex)
            {
                sendAutomationError(ex.Message);
            }
        }

        /// <summary>
        /// Passes the break details through to the script unchanged.
        /// </summary>
        public void fireBreak(
            string system,
            int address,
            int rasterline,
            int rasterCycle,
            string reason,
            string message)
        {
            if (null == m_scriptBase)
            {
                return;
            }
            try
            {
                m_scriptBase.onBreak(system, address, rasterline, rasterCycle, reason, message);
            }
            catch (Exception ex)
            {
                sendAutomationError(ex.Message);
            }
        }
        public void fireInfo(
            string system,
            YACEAutomation.ScriptBase.InfoType infoType,
            object infoData)
        {
            if (null == m_scriptBase)
            {
                return;
            }
            try
            {
                m_scriptBase.onInfo(system, infoType, infoData);
            }
            catch (Exception ex)
            {
                sendAutomationError(ex.Message);
            }
        }
        public void fireButton(int buttonIndex)
        {
            if (m_scriptBase == null)
            {
                return;
            }
            try
            {
                m_scriptBase.onButton(buttonIndex);
            }
            catch (Exception ex)
            {
                sendAutomationError(ex.Message);
            }
        }

        public void fireFrameEnd()
        {
            if (m_scriptBase == null)
            {
                return;
            }
            try
            {
                m_scriptBase.onFrameEnd();
            }
            catch (Exception ex)
            {
                sendAutomationError(ex.Message);
            }
        }
        /// <summary>
        /// Null when no script is loaded or when the script's getter throws.
        /// </summary>
        public string[] Buttons
        {
            get
            {
                if (null == m_scriptBase)
                {
                    return null;
                }
                try
                {
                   return m_scriptBase.Buttons;
                }
                catch (Exception ex)
                {
                    sendAutomationError(ex.Message);
                    return null;
                }
            }
        }

        private void sendAutomationError(string errorMessage)
        {
            AutomationError?.Invoke(errorMessage);
        }
        public string getErrors()
        {
            if (null == m_compilerErrors)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            foreach (CompilerError compilerError in m_compilerErrors)
            {
                sb.AppendFormat("Line[{0}] Error[{1}]: {2}", compilerError.Line, compilerError.ErrorNumber, compilerError.ErrorText);
                sb.AppendLine();
            }
            return sb.ToString();
        }


        /// <summary>
        /// Uses its own domain, which is unloaded before returning, so checking a script neither
        /// loads it nor changes the current one. The script is compiled against System.dll and the
        /// automation assembly.
        /// </summary>
        public static CompilerError[] CheckScript(
            YACEAutomation.CodeProvider.ScriptLanguage scriptLanguage,
            string sourceCode)
        {
            string appDomainName = string.Format("YACEScriptDomain");
            AppDomain domain = AppDomain.CreateDomain(
                appDomainName,
                null,
                AppDomain.CurrentDomain.BaseDirectory,
                null,
                false);
            if (domain == null)
            {
                throw new InvalidOperationException("Can not create AppDomain '" + appDomainName + "'");
            }
            // CreateInstanceFromAndUnwrap returns a proxy to a CodeProvider inside the domain, so
            // compilation runs there.
            domain.Load(typeof(YACEAutomation.CodeProvider).Assembly.FullName);
            YACEAutomation.CodeProvider assemblyLoader =
                (YACEAutomation.CodeProvider)domain.CreateInstanceFromAndUnwrap(
                s_automationFile,
                "YACEAutomation.CodeProvider");

            CompilerError[] compilerErrors = assemblyLoader.Compile(
                scriptLanguage,
                new string[]
                {
                    "System.dll",
                    s_automationFile,
                },
                sourceCode);
            AppDomain.Unload(domain);
            return compilerErrors;
        }

        private bool LoadScript(string sourceCode)
        {
            string appDomainName = string.Format("YACEScriptDomain");
            m_scriptDomain = AppDomain.CreateDomain(
                appDomainName,
                null,
                AppDomain.CurrentDomain.BaseDirectory,
                null,
                false);
            m_scriptDomain.Load(typeof(YACEAutomation.CodeProvider).Assembly.FullName);
            YACEAutomation.CodeProvider assemblyLoader =
                (YACEAutomation.CodeProvider)m_scriptDomain.CreateInstanceFromAndUnwrap(
                s_automationFile,
                "YACEAutomation.CodeProvider");
            
            m_compilerErrors = assemblyLoader.Compile(
                m_scriptLanguage,
                new string[]
                {
                    "System.dll",
                    s_automationFile,
                },
                sourceCode);
            if (null != m_compilerErrors)
            {
                AppDomain.Unload(m_scriptDomain);
                m_scriptDomain = null;
                return false;
            }

            // Returns null when the compiled code defines no class named "Script".
            var script = assemblyLoader.Create("Script");
            if (null == script)
            {
                m_compilerErrors = new CompilerError[]
                {
                    new CompilerError("", 0, 0, "0", "No 'Script' class defined in script"),
                };
                AppDomain.Unload(m_scriptDomain);
                m_scriptDomain = null;
                return false;
            }
            // The as-cast gives null when Script does not derive from ScriptBase.
            m_scriptBase = script as YACEAutomation.ScriptBase;

            if (null == m_scriptBase)
            {
                m_compilerErrors = new CompilerError[]
                {
                    new CompilerError("", 0, 0, "0", "'Script' class is not of type 'ScriptBase'"),
                };
                AppDomain.Unload(m_scriptDomain);
                m_scriptDomain = null;
                return false;
            }
            // Hands the script the wrappers that load built before this call.
            m_scriptBase.init(m_systemGlobal, m_systemC64, m_drive8, m_drive9, m_systemApp);
            return true;
        }
        #endregion implementation

        #region IDisposable
        /// <summary>
        /// The same as unload: onStop runs, then the domain is unloaded.
        /// </summary>
        public void Dispose()
        {
            unload();
        }
        #endregion IDisposable
    }
}
