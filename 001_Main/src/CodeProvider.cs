/*
 * Compiles script source text in C# or Visual Basic into an in-memory assembly, then creates types
 * from it and calls their methods by name through reflection. Compile has to succeed before Run or
 * Create can work, because both read the single m_assembly field that each Compile call
 * overwrites. A failed compile stores null there, so the previously compiled assembly is lost.
 * Compiler diagnostics are returned as an array, or null on success. The class derives from
 * MarshalByRefObject, so callers in another application domain reach it through a proxy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.CodeDom.Compiler;


namespace YACEAutomation
{
    /// <summary>
    /// Generic code provide to access external scripts
    /// </summary>
    [Serializable()]
    public class CodeProvider : MarshalByRefObject
    {
        /// <summary>
        /// The two languages Compile handles; any other value produces a single error entry.
        /// </summary>
        public enum ScriptLanguage
        {
            VBasic,
            CSharp
        };

        /// <summary>
        /// The most recently compiled assembly: null before the first successful Compile and after
        /// a failed one.
        /// </summary>
        private Assembly m_assembly;

        public CodeProvider()
        {
        }

        /// <summary>
        /// Returns null when compilation succeeds, otherwise every diagnostic the compiler
        /// reported.
        /// </summary>
        public System.CodeDom.Compiler.CompilerError[] Compile(ScriptLanguage scriptLanguage, string[] referenceList, string sourceCode) 
        {
            System.CodeDom.Compiler.CompilerError[] resultErrors = null;

            if (scriptLanguage == ScriptLanguage.CSharp)
            {
                m_assembly = CompileCSharpAssembly(null, referenceList, sourceCode, true, out resultErrors);
            }
            else if (scriptLanguage == ScriptLanguage.VBasic)
            {
                m_assembly = CompileVBasicAssembly(null, referenceList, sourceCode, true, out resultErrors);
            }
            else
            {
                // Reached only for values outside the two enum members, for example an integer
                // cast to ScriptLanguage; m_assembly keeps its previous value in this case.
                resultErrors = new CompilerError[] { new CompilerError("", 0, 0, "0", "Invalid script language") };
            }

            return resultErrors;
        }

        /// <summary>
        /// Creates a new instance of typeName on every call using its parameterless constructor,
        /// then invokes methodName on it with args, so no instance state carries over from one Run
        /// call to the next.
        /// </summary>
        public object Run(string typeName, string methodName, params object[] args)
        {
            if (m_assembly == null)
                throw new Exception(String.Format("There's no script-assembly to call[{0}.{1}]", typeName, methodName));

            // Assembly.GetType returns null for an unknown name rather than throwing, so the check
            // here turns that into an ArgumentException that names the parameter.
            Type assemblyType = m_assembly.GetType(typeName);
            if (assemblyType == null)
                throw new ArgumentException(String.Format("The given type[{0}] is unknown", typeName), "typeName");


            object instance = m_assembly.CreateInstance(typeName);
            if (instance == null)
                throw new Exception(String.Format("The instance of type[{0}] was not created", typeName));


            object result = assemblyType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, instance, args);

            return result;
        }

        /// <summary>
        /// Unlike Run, this passes args to a matching constructor and returns the object itself;
        /// the lookup is case-sensitive, and Assembly.CreateInstance returns null when the type is
        /// not found.
        /// </summary>
        public object Create(string typeName, params object[] args)
        {
            if (m_assembly == null)
                throw new Exception(String.Format("There's no script-assembly to create[{0}]", typeName));

            object instance = m_assembly.CreateInstance(typeName, false, System.Reflection.BindingFlags.CreateInstance, null, args, null, null);
            
            return instance;
        }

        /// <summary>
        /// Builds a library rather than an executable from one source string. With a null
        /// assemblyName the compiler chooses the output name.
        /// </summary>
        private static Assembly CompileCSharpAssembly(string assemblyName, string[] referenceList, string sourceCode, bool compileInMemory, out CompilerError[] errors)
        {
            Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
            CompilerParameters options = new CompilerParameters();
            options.GenerateExecutable = false;
            options.OutputAssembly = assemblyName;
            options.GenerateInMemory = compileInMemory;

            // StringCollection.AddRange throws on null, so callers must pass an array, even if it
            // is empty.
            options.ReferencedAssemblies.AddRange(referenceList);

            CompilerResults compilerResults = provider.CompileAssemblyFromSource(options, new string[1] { sourceCode });

            // HasErrors ignores warnings, so a build that only has warnings still succeeds and
            // reports null errors.
            if (compilerResults.Errors.HasErrors)
            {
                // Errors holds warnings as well as errors, so the returned array contains both.
                errors = new CompilerError[compilerResults.Errors.Count];

                int i = 0;
                foreach (CompilerError error in compilerResults.Errors)
                    errors[i++] = error;

                return null;
            }
            else
            {
                var result = compilerResults.CompiledAssembly;
                errors = null;

                return result;
            }
        }

        /// <summary>
        /// Visual Basic counterpart of CompileCSharpAssembly, with identical options and the same
        /// error handling.
        /// </summary>
        private static Assembly CompileVBasicAssembly(string assemblyName, string[] referenceList, string sourceCode, bool compileInMemory, out System.CodeDom.Compiler.CompilerError[] errors)
        {
            Microsoft.VisualBasic.VBCodeProvider provider = new Microsoft.VisualBasic.VBCodeProvider();
            CompilerParameters options = new CompilerParameters();
            options.GenerateExecutable = false;
            options.OutputAssembly = assemblyName;
            options.GenerateInMemory = compileInMemory;

            options.ReferencedAssemblies.AddRange(referenceList);

            CompilerResults compilerResults = provider.CompileAssemblyFromSource(options, new string[1] { sourceCode });

            if (compilerResults.Errors.HasErrors)
            {
                errors = new System.CodeDom.Compiler.CompilerError[compilerResults.Errors.Count];

                int i = 0;
                foreach (System.CodeDom.Compiler.CompilerError error in compilerResults.Errors)
                    errors[i++] = error;

                return null;
            }
            else
            {
                var result = compilerResults.CompiledAssembly;
                errors = null;

                return result;
            }
        }
    }
}
