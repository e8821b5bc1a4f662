/*
 * Wraps one reflected member so a script editor can list it, sort it by name, show its help and
 * samples, and insert it as code text. Help and Samples are fetched from ScriptWindow on every
 * read, and nothing is cached. ToString gives the text shown in a list, and GetCode gives the text
 * to insert.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows.Documents;

namespace TalvaTec
{
    public class ObjectMemberInfo : IComparable
    {
        #region member
        private MemberInfo m_memberInfo;
        #endregion member

        #region properties
        public MemberInfo MemberInfo
        {
            get
            {
                return m_memberInfo;
            }
        }
        public FlowDocument Help
        {
            get
            {
                // Built again by ScriptWindow on each read, so binding this property repeatedly
                // repeats the work.
                return ScriptWindow.GetHelpText(m_memberInfo);
            }
        }
        public List<string> Samples
        {
            get
            {
                return ScriptWindow.GetSamples(m_memberInfo);
            }
        }
        #endregion properties

        #region functions
        public ObjectMemberInfo(MemberInfo memberInfo)
        {
            m_memberInfo = memberInfo;
        }

        /// <summary>
        /// A property Count of type Int32 shows as "Count : Int32". Any other member whose
        /// underlying type is found shows as "Name() : Type". Otherwise only the name is shown.
        /// </summary>
        public override string ToString()
        {
            if (m_memberInfo.MemberType == MemberTypes.Property)
            {
                var type = ScriptWindow.GetUnderlyingType(m_memberInfo);
                return string.Format("{1} : {0}", type.Name, m_memberInfo.Name);
            }
            var returnType = ScriptWindow.GetUnderlyingType(m_memberInfo);
            if (returnType != null)
            {
                return string.Format("{1}() : {0}", returnType.Name, m_memberInfo.Name);
            }

            return m_memberInfo.Name;
        }

        /// <summary>
        /// Sorts by member name with the culture-aware string comparison. Any object that is not an
        /// ObjectMemberInfo compares as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            ObjectMemberInfo other = obj as ObjectMemberInfo;
            if (null == other)
            {
                return 0;
            }
            return m_memberInfo.Name.CompareTo(other.m_memberInfo.Name);
        }

        /// <summary>
        /// A method Poke(int addr, byte value) becomes "Poke(&lt;addr:Int32&gt;,
        /// &lt;value:Byte&gt;)". The ", " separator is added only once the builder already holds
        /// text.
        /// </summary>
        internal string GetCode()
        {
            if (m_memberInfo.MemberType == MemberTypes.Property)
            {
                return m_memberInfo.Name;
            }
            if (m_memberInfo.MemberType == MemberTypes.Method)
            {
                StringBuilder sb = new StringBuilder();
                if (m_memberInfo is MethodInfo method)
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    foreach (ParameterInfo parameter in parameters)
                    {
                        sb.AppendFormat("{0}<{1}:{2}>", sb.Length>0 ? ", " : "", parameter.Name, parameter.ParameterType.Name);
                    }
                }
                return string.Format("{0}({1})", m_memberInfo.Name, sb.ToString());
            }
            // Fields, events and other member kinds insert their bare name.
            return m_memberInfo.Name;
        }
        #endregion functions
    }
}
