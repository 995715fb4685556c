// Stand-in for the framework's web controls: the base of every Welririx control. A control keeps its
// properties in a bag that the applet's view store holds between requests, so the values the applet
// and the user set, and the controls added at run time, are there on the next request.
namespace Welririx.UI.Web.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    [ParseChildren(false), PersistChildren(true)]
    public abstract class WControl : WebControl
    {
        internal Dictionary<string, object> Bag = new Dictionary<string, object>();

        protected WControl() : base(HtmlTextWriterTag.Div)
        {
        }

        protected T Get<T>(string p_Key, T p_Default)
        {
            object l_Value;
            return Bag.TryGetValue(p_Key, out l_Value) && l_Value is T ? (T)l_Value : p_Default;
        }

        protected void Set(string p_Key, object p_Value)
        {
            Bag[p_Key] = p_Value;
        }

        public override bool Visible
        {
            get { return Get("Visible", true) && (Parent == null || Parent.Visible); }
            set { Set("Visible", value); }
        }

        public override bool Enabled
        {
            get { return Get("Enabled", true); }
            set { Set("Enabled", value); }
        }

        public override Unit Width
        {
            get { return Get("Width", Unit.Empty); }
            set { Set("Width", value); }
        }

        /// <summary>Name of the applet method a click on this control raises.</summary>
        public string ClickRuleId
        {
            get { return Get("ClickRuleId", ""); }
            set { Set("ClickRuleId", value); }
        }

        /// <summary>The applet method the posted event argument names, or null.</summary>
        internal virtual string GetRule(string p_Argument)
        {
            return ClickRuleId;
        }

        /// <summary>Called when the control joins the page of an applet, on every request.</summary>
        internal virtual void Attached(VisualApplet p_Applet)
        {
        }

        /// <summary>Takes the value the browser posted for this control.</summary>
        internal virtual void LoadPosted(NameValueCollection p_Form)
        {
        }

        internal virtual object GetValue()
        {
            return null;
        }

        protected override void AddedControl(Control p_Control, int p_Index)
        {
            base.AddedControl(p_Control, p_Index);
            Page l_Page = Page as Page;
            if (l_Page != null) l_Page.RecordAdded(this, p_Control, p_Index);
        }

        /// <summary>Name of the applet method a click on the shown value raises (a zoom).</summary>
        public string InfoViewer
        {
            get { return Get("InfoViewer", ""); }
            set { Set("InfoViewer", value); }
        }

        /// <summary>Whether the InfoViewer link can be clicked.</summary>
        public bool InfoViewerEnabled
        {
            get { return Get("InfoViewerEnabled", true); }
            set { Set("InfoViewerEnabled", value); }
        }

        /// <summary>A value must be given (checked by ValidatePageControls).</summary>
        public bool Required
        {
            get { return Get("Required", false); }
            set { Set("Required", value); }
        }

        /// <summary>The message shown for this control until the next postback.</summary>
        public string ValidationMessage
        {
            get { return Get("ValidationMessage", ""); }
            set { Set("ValidationMessage", value); }
        }

        /// <summary>Name the control is known by in messages.</summary>
        internal virtual string Caption
        {
            get { return ID; }
        }

        /// <summary>Whether the control holds a valid value; sets its validation message when not.</summary>
        internal virtual bool Validate()
        {
            return true;
        }

        /// <summary>Sets the control's value, as SetControlValue does.</summary>
        internal virtual void SetValue(object p_Value)
        {
        }

        /// <summary>Path of the value shown: a CompList ID, then properties.</summary>
        public string Bind
        {
            get { return Get("Bind", ""); }
            set { Set("Bind", value); }
        }

        /// <summary>Follows the Bind path from the applet's CompList; false when it does not resolve.</summary>
        protected bool TryGetBound(out object p_Value, out System.Reflection.PropertyInfo p_Property, out object p_Owner)
        {
            p_Value = null;
            p_Property = null;
            p_Owner = null;
            Page l_Page = Page as Page;
            string[] l_Path = Bind.Split('.');
            if (l_Page == null || l_Page.Applet == null || Bind == "") return false;
            object l_Current = l_Page.Applet.CompList.GetByID(l_Path[0]);
            for (int i = 1; i < l_Path.Length && l_Current != null; i++)
            {
                p_Owner = l_Current;
                p_Property = l_Current.GetType().GetProperty(l_Path[i]) ?? l_Current.GetType().GetInterfaces().Select(t => t.GetProperty(l_Path[i])).FirstOrDefault(p => p != null);
                if (p_Property == null) return false;
                l_Current = p_Property.GetValue(l_Current, null);
            }
            p_Value = l_Current;
            return l_Path.Length > 1 && p_Property != null;
        }

        protected static string Encode(string p_Text)
        {
            return HttpUtility.HtmlEncode(p_Text ?? "");
        }

        /// <summary>HTML of a control the user clicks: a submit button that names the control and the argument.</summary>
        protected string EventButton(string p_Argument, string p_Text, string p_Class)
        {
            return "<button type=\"submit\" name=\"__wevent\" class=\"" + p_Class + "\" value=\"" + Encode(UniqueID + (p_Argument == null ? "" : "|" + p_Argument)) + "\">" + p_Text + "</button>";
        }
    }

    /// <summary>What one applet page holds between requests: the control bags by key, and the
    /// contents swapped in and controls added at run time, in the order they came.</summary>
    internal class ViewStore
    {
        public readonly Dictionary<string, Dictionary<string, object>> Bags = new Dictionary<string, Dictionary<string, object>>();
        public readonly List<Operation> Operations = new List<Operation>();
        public int LastId;

        internal class Operation
        {
            public bool IsSwap;
            public string ParentKey;
            public string Key;
            public string ID;
            public Type Type;
            public int Index;
            public string Text;
        }

        /// <summary>Forgets what was under a container whose content is replaced (its children and its swapped-in user control's).</summary>
        public void ForgetBelow(string p_Key)
        {
            Func<string, bool> l_Below = k => k.StartsWith(p_Key + "$") || k.StartsWith(p_Key + "_uc");
            Operations.RemoveAll(o => l_Below(o.Key) || o.ParentKey == p_Key || l_Below(o.ParentKey));
            foreach (string l_Key in new List<string>(Bags.Keys))
            {
                if (l_Below(l_Key)) Bags.Remove(l_Key);
            }
        }
    }
}
