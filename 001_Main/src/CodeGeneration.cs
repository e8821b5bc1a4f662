using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;


namespace YACEAutomation
{
    /// <summary>
    /// Provides code snippets which calls the given functions
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
    public class ScriptElementCodeAttribute : Attribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="code">Code with format of String.Format</param>
        /// <param name="variables">List of variables of "Code" seperated with |</param>
        public ScriptElementCodeAttribute(string code, string variables  = null)
        {
            // Code is stored raw with its {0} placeholder; expansion happens only in GetCodes.
            Code = code;
            Variables = variables;
        }

        /// <summary>
        /// Gets the code with replaced variable names
        /// </summary>
        /// <returns></returns>
        public string[] GetCodes()
        {
            // Without variables the code is returned as it stands and never goes through
            // String.Format, so braces in it need no escaping.
            if (Variables == null)
                return new string[] { Code };

            // Each name yields one snippet, in the same order. For example, "{0}.Eject();" with
            // "Drive8|Drive9" gives "Drive8.Eject();" and "Drive9.Eject();". An empty string still
            // gives one snippet, with {0} replaced by nothing.
            var variableNames = Variables.Split('|');
            var result = new string[variableNames.Length];

            // Only {0} is supplied, so a Code using {1} or a single literal brace throws
            // FormatException here; literal braces must be doubled.
            for (int i = 0; i < variableNames.Length; i++)
                result[i] = String.Format(Code, variableNames[i]);

            return result;
        }

        /// <summary>Code with format of String.Format</summary>
        public string Code { get; private set; }

        /// <summary>List of variables of "Code" seperated with |</summary>
        public string Variables { get; private set; }
    }

    /// <summary>
    /// Associates a class, method or property to a description
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property)]
    public class ScriptElementAttribute : Attribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="description">Description</param>
        public ScriptElementAttribute(string description)
        {
            Description = description;
        }

        /// <summary>Description</summary>
        public string Description { get; private set; }
    }

    /// <summary>
    /// Associates remarks to a class, method or property
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property)]
    public class ScriptElementRemarkAttribute : Attribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="remark">Remark</param>
        public ScriptElementRemarkAttribute(string remark)
        {
            Remark = remark;
        }

        /// <summary>Remark</summary>
        public string Remark { get; private set; }
    }

    /// <summary>
    /// Associates a description to a method parameter
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
    public class ScriptElementParamAttribute : Attribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of the parameter</param>
        /// <param name="description">Description of the parameter</param>
        public ScriptElementParamAttribute(string name, string description)
        {
            // In this code an empty name marks the description of a return or property value
            // rather than a parameter.
            Name = name;
            Description = description;
        }

        /// <summary>Name of the parameter</summary>
        public string Name { get; private set; }

        /// <summary>Description of the parameter</summary>
        public string Description { get; private set; }
    }
}
