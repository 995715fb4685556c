// Stand-in for the framework's component list: the business components an applet keeps by ID,
// which Bind paths start from.
namespace Welririx.UI.Web
{
    using System;
    using System.Collections.Generic;

    public class ComponentList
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

        public object GetByID(string p_ID)
        {
            object l_Component;
            return p_ID != null && m_Components.TryGetValue(p_ID, out l_Component) ? l_Component : null;
        }
    }
}
