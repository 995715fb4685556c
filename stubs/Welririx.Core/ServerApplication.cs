// Stand-in for the framework's server application (Welririx.Core.ServerApplication) and its string
// table: titles and messages come from one plain file per applet, src/Strings/<Applet class>.txt,
// with lines "KEY=text" and {0}-style values.
namespace Welririx.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Web;

    public class ServerApplication
    {
        private static readonly StringTable s_Strings = new StringTable();

        public static StringTable Strings
        {
            get { return s_Strings; }
        }
    }

    public class StringTable
    {
        private readonly Dictionary<string, Dictionary<string, string>> m_Files = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>Loads the text of a key from the owner's file; a missing key leaves the text as it was passed.</summary>
        public Result LoadLocalString(ref string p_Text, object p_Owner, string p_Key, params object[] p_Args)
        {
            string l_Text;
            if (p_Owner != null && File(p_Owner.GetType().Name).TryGetValue(p_Key, out l_Text))
            {
                p_Text = p_Args == null || p_Args.Length == 0 ? l_Text : string.Format(l_Text, p_Args);
            }
            else if (p_Text != null && p_Args != null && p_Args.Length > 0)
            {
                p_Text = string.Format(p_Text, p_Args);
            }
            return Result.Success;
        }

        private Dictionary<string, string> File(string p_Name)
        {
            lock (m_Files)
            {
                Dictionary<string, string> l_File;
                if (!m_Files.TryGetValue(p_Name, out l_File))
                {
                    l_File = new Dictionary<string, string>();
                    string l_Root = HttpRuntime.AppDomainAppPath ?? Environment.GetEnvironmentVariable("WELRIRIX_WEBROOT") ?? "src";
                    string l_Path = Path.Combine(Path.Combine(l_Root, "Strings"), p_Name + ".txt");
                    if (System.IO.File.Exists(l_Path))
                    {
                        foreach (string l_Line in System.IO.File.ReadAllLines(l_Path))
                        {
                            int l_Equals = l_Line.IndexOf('=');
                            if (l_Equals > 0 && !l_Line.StartsWith("#")) l_File[l_Line.Substring(0, l_Equals).Trim()] = l_Line.Substring(l_Equals + 1);
                        }
                    }
                    m_Files[p_Name] = l_File;
                }
                return l_File;
            }
        }
    }
}
