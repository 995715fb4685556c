namespace Welririx.Billing.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Text.RegularExpressions;
    using System.Web;

    /// <summary>
    /// A browser on the running site (address in WELRIRIX_SITE): GETs pages and posts back the
    /// current page's form, hidden fields and current values included, as a click would.
    /// </summary>
    public class Site
    {
        private readonly HttpClient m_Client;
        private readonly Uri m_Base = new Uri(Environment.GetEnvironmentVariable("WELRIRIX_SITE") ?? "http://127.0.0.1:8090/");

        public Site()
        {
            m_Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true });
        }

        public string Html { get; private set; }
        public Uri Address { get; private set; }

        public string Get(string p_Path)
        {
            return Read(m_Client.GetAsync(new Uri(m_Base, p_Path)).Result);
        }

        /// <summary>Opens an entry of the start page for an account.</summary>
        public string Open(string p_Entry, int p_AccountKey)
        {
            return Get("Default.aspx?account=" + p_AccountKey + "&open=" + p_Entry);
        }

        /// <summary>Posts the form back as a click on the control whose event value is given, with changed fields.</summary>
        public string Click(string p_Event, params string[] p_NamesAndValues)
        {
            Dictionary<string, string> l_Fields = FormFields();
            for (int i = 0; i + 1 < p_NamesAndValues.Length; i += 2) l_Fields[FieldName(p_NamesAndValues[i])] = p_NamesAndValues[i + 1];
            l_Fields["__wevent"] = p_Event;
            string l_Action = HttpUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            return Read(m_Client.PostAsync(new Uri(Address, l_Action), new FormUrlEncodedContent(l_Fields)).Result);
        }

        /// <summary>The posted name of a field given by its name or by the ID it ends with.</summary>
        private string FieldName(string p_Name)
        {
            foreach (Match l_Name in Regex.Matches(Html, "name=\"([^\"]*)\""))
            {
                string l_Field = HttpUtility.HtmlDecode(l_Name.Groups[1].Value);
                if (l_Field == p_Name || l_Field.EndsWith("$" + p_Name)) return l_Field;
            }
            return p_Name;
        }

        /// <summary>The text of the message box shown, or null.</summary>
        public string MessageBox
        {
            get
            {
                Match l_Match = Regex.Match(Html, "<span id=\"wMessageText\">([^<]*)</span>");
                return l_Match.Success ? HttpUtility.HtmlDecode(l_Match.Groups[1].Value) : null;
            }
        }

        private Dictionary<string, string> FormFields()
        {
            Dictionary<string, string> l_Fields = new Dictionary<string, string>();
            foreach (Match l_Input in Regex.Matches(Html, "<input[^>]*>"))
            {
                string l_Tag = l_Input.Value;
                string l_Name = Attribute(l_Tag, "name");
                string l_Type = Attribute(l_Tag, "type") ?? "text";
                if (l_Name == null || l_Type == "submit") continue;
                if ((l_Type == "radio" || l_Type == "checkbox") && !l_Tag.Contains(" checked") || l_Tag.Contains(" disabled")) continue;
                l_Fields[l_Name] = Attribute(l_Tag, "value") ?? (l_Type == "checkbox" ? "on" : "");
            }
            foreach (Match l_Select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                Match l_Option = Regex.Match(l_Select.Groups[2].Value, "<option value=\"([^\"]*)\" selected");
                if (!l_Option.Success) l_Option = Regex.Match(l_Select.Groups[2].Value, "<option value=\"([^\"]*)\"");
                if (l_Option.Success) l_Fields[l_Select.Groups[1].Value] = HttpUtility.HtmlDecode(l_Option.Groups[1].Value);
            }
            return l_Fields;
        }

        /// <summary>The page's text without tags, values of text boxes in brackets.</summary>
        public string Text
        {
            get
            {
                string l_Text = Regex.Replace(Html, "<style.*?</style>|<input type=\"hidden\"[^>]*>", "", RegexOptions.Singleline);
                l_Text = Regex.Replace(l_Text, "<input[^>]*value=\"([^\"]*)\"[^>]*>", "[$1]");
                return Regex.Replace(HttpUtility.HtmlDecode(Regex.Replace(l_Text, "<[^>]+>", " ")), "\\s+", " ");
            }
        }

        private static string Attribute(string p_Tag, string p_Name)
        {
            Match l_Match = Regex.Match(p_Tag, "\\s" + p_Name + "=\"([^\"]*)\"");
            return l_Match.Success ? HttpUtility.HtmlDecode(l_Match.Groups[1].Value) : null;
        }

        private string Read(HttpResponseMessage p_Response)
        {
            Address = p_Response.RequestMessage.RequestUri;
            Html = p_Response.Content.ReadAsStringAsync().Result;
            if (!p_Response.IsSuccessStatusCode) throw new Exception(p_Response.StatusCode + " at " + Address + ": " + Html);
            return Html;
        }

        /// <summary>Opens an entry of the start page for a service.</summary>
        public string OpenService(string p_Entry, int p_ServiceKey)
        {
            return Get("Default.aspx?service=" + p_ServiceKey + "&open=" + p_Entry);
        }

        /// <summary>The event value of the first clickable control whose value contains the text.</summary>
        public string EventOf(string p_Part)
        {
            foreach (Match l_Button in Regex.Matches(Html, "<button[^>]*name=\"__wevent\"[^>]*>"))
            {
                string l_Value = Attribute(l_Button.Value, "value");
                if (l_Value != null && l_Value.Contains(p_Part)) return l_Value;
            }
            throw new Exception("No control " + p_Part + " on " + Address);
        }

        /// <summary>The value shown in the text box whose ID ends with the text.</summary>
        public string Value(string p_IdEnd)
        {
            Match l_Match = Regex.Match(Html, "<input[^>]*id=\"[^\"]*" + p_IdEnd + "\"[^>]*>");
            return l_Match.Success ? Attribute(l_Match.Value, "value") : null;
        }

        /// <summary>The titles of the group areas shown, in order.</summary>
        public List<string> Legends
        {
            get
            {
                List<string> l_Legends = new List<string>();
                foreach (Match l_Match in Regex.Matches(Html, "<legend>([^<]*)</legend>")) l_Legends.Add(HttpUtility.HtmlDecode(l_Match.Groups[1].Value));
                return l_Legends;
            }
        }

        /// <summary>The window title of the applet page shown.</summary>
        public string Title
        {
            get { return HttpUtility.HtmlDecode(Regex.Match(Html, "<span id=\"wWindowTitle\">([^<]*)</span>").Groups[1].Value); }
        }

        /// <summary>The cell texts of a grid's rows.</summary>
        public List<string[]> GridRows(string p_GridId)
        {
            List<string[]> l_Rows = new List<string[]>();
            string l_Table = Regex.Match(Html, "<table class=\"wGrid\" id=\"[^\"]*" + p_GridId + "[^\"]*\">.*?</table>", RegexOptions.Singleline).Value;
            foreach (Match l_Row in Regex.Matches(l_Table, "<tr><td><input.*?</tr>", RegexOptions.Singleline))
            {
                List<string> l_Cells = new List<string>();
                foreach (Match l_Cell in Regex.Matches(l_Row.Value, "<td>(.*?)</td>", RegexOptions.Singleline)) l_Cells.Add(HttpUtility.HtmlDecode(Regex.Replace(l_Cell.Groups[1].Value, "<[^>]*>", "")));
                l_Rows.Add(l_Cells.ToArray());
            }
            return l_Rows;
        }
    }
}
