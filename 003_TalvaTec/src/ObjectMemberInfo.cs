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

        public override string ToString()
        {
            if (m_memberInfo.MemberType == MemberTypes.Property)
            {
                var t = ScriptWindow.GetUnderlyingType(m_memberInfo);
                return string.Format("{1} : {0}", t.Name, m_memberInfo.Name);
            }
            var rt = ScriptWindow.GetUnderlyingType(m_memberInfo);
            if (rt != null)
            {
                return string.Format("{1}() : {0}", rt.Name, m_memberInfo.Name);
            }

            return m_memberInfo.Name;
        }

        public int CompareTo(object obj)
        {
            ObjectMemberInfo c = obj as ObjectMemberInfo;
            if (null == c)
            {
                return 0;
            }
            return m_memberInfo.Name.CompareTo(c.m_memberInfo.Name);
        }

        internal string GetCode()
        {
            if (m_memberInfo.MemberType == MemberTypes.Property)
            {
                return m_memberInfo.Name;
            }
            if (m_memberInfo.MemberType == MemberTypes.Method)
            {
                StringBuilder sb = new StringBuilder();
                if (m_memberInfo is MethodInfo mi)
                {
                    ParameterInfo[] l = mi.GetParameters();
                    foreach (ParameterInfo pa in l)
                    {
                        sb.AppendFormat("{0}<{1}:{2}>", sb.Length>0 ? ", " : "", pa.Name, pa.ParameterType.Name);
                    }
                }
                return string.Format("{0}({1})", m_memberInfo.Name, sb.ToString());
            }
            return m_memberInfo.Name;
        }
        #endregion functions
    }
}
