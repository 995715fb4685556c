// Stand-in for the framework's component list: the business components an applet keeps by ID,
// which Bind paths start from.
namespace Welririx.UI.Web
{
    using System;
    using System.Collections.Generic;

    public class ComponentList : System.Collections.IEnumerable
    {
        private readonly Dictionary<string, object> m_Components = new Dictionary<string, object>();

        public void Add(object p_Component, string p_ID)
        {
            m_Components[p_ID] = p_Component;
        }

        /// <summary>Creates the component whose class the moniker names and keeps it under the ID.</summary>
        public void Add(string p_Moniker, string p_ID)
        {
            Type l_Type = AppletSession.FindType(p_Moniker);
            m_Components[p_ID] = l_Type == null ? null : Activator.CreateInstance(l_Type);
        }

        public int Count
        {
            get { return m_Components.Count; }
        }

        public void RemoveByID(string p_ID)
        {
            m_Components.Remove(p_ID);
        }

        /// <summary>The components as DictionaryEntry (ID, component), on a copy so that removing while walking is safe.</summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            List<System.Collections.DictionaryEntry> l_Entries = new List<System.Collections.DictionaryEntry>();
            foreach (KeyValuePair<string, object> l_Entry in m_Components) l_Entries.Add(new System.Collections.DictionaryEntry(l_Entry.Key, l_Entry.Value));
            return l_Entries.GetEnumerator();
        }

        public object GetByID(string p_ID)
        {
            object l_Component;
            return p_ID != null && m_Components.TryGetValue(p_ID, out l_Component) ? l_Component : null;
        }
    }
}
