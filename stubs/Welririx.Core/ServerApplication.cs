// Stand-in for the framework's server application (Welririx.Core.ServerApplication) and its string
// table: titles and messages come from one plain file per applet, src/Strings/<Applet class>.txt,
// with lines "KEY=text" and {0}-style values.
namespace Welririx.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Web;

    public class ServerApplication
    {
        private static readonly StringTable s_Strings = new StringTable();

        public static StringTable Strings
        {
            get { return s_Strings; }
        }

        public static DateTime GetDateNow()
        {
            return DateTime.Now;
        }

        public static DateTime GetDateToday()
        {
            return DateTime.Today;
        }

        /// <summary>The business class that implements the interface, by the interface name less its "I".</summary>
        public static T NewComponent<T>() where T : class
        {
            string l_Name = typeof(T).Namespace + "." + typeof(T).Name.Substring(1);
            Type l_Type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(l_Name, false)).FirstOrDefault(t => t != null);
            return l_Type == null ? null : Activator.CreateInstance(l_Type) as T;
        }

        /// <summary>The business class the moniker names, or null.</summary>
        public static object NewComponent(string p_Moniker, object p_User)
        {
            Type l_Type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(p_Moniker, false)).FirstOrDefault(t => t != null);
            return l_Type == null || l_Type.IsAbstract ? null : Activator.CreateInstance(l_Type);
        }

        public static UnitsOfMeasure UnitsOfMeasureConfig
        {
            get { return s_Units; }
        }

        private static readonly UnitsOfMeasure s_Units = new UnitsOfMeasure();
    }

    public enum VolumeUnit
    {
        CubicFeet,
        CubicMeters,
        Gallons,
        Litres,
    }

    public class UnitsOfMeasure
    {
        /// <summary>The volume unit a name or abbreviation stands for; cubic feet when unknown.</summary>
        public VolumeUnit GetVolumeUnit(string p_Name)
        {
            string l_Name = (p_Name ?? "").Trim().ToUpperInvariant();
            if (l_Name == "M3" || l_Name.StartsWith("CUBIC M")) return VolumeUnit.CubicMeters;
            if (l_Name.StartsWith("GAL")) return VolumeUnit.Gallons;
            if (l_Name == "L" || l_Name.StartsWith("LIT")) return VolumeUnit.Litres;
            return VolumeUnit.CubicFeet;
        }
    }

    /// <summary>Unit conversions.</summary>
    public static class Configuration
    {
        public static class UnitOfMeasure
        {
            private static double Litres(VolumeUnit p_Unit)
            {
                switch (p_Unit)
                {
                    case VolumeUnit.CubicMeters: return 1000;
                    case VolumeUnit.Gallons: return 3.785411784;
                    case VolumeUnit.Litres: return 1;
                    default: return 28.316846592;
                }
            }

            public static double Convert(double p_Value, VolumeUnit p_From, VolumeUnit p_To)
            {
                return p_Value * Litres(p_From) / Litres(p_To);
            }
        }
    }

    public class StringTable
    {
        private readonly Dictionary<string, Dictionary<string, string>> m_Files = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>The text of a key from the owner's file with its values; the key itself when there is none.</summary>
        public string LoadLocalString(string p_Key, object p_Owner, params object[] p_Args)
        {
            string l_Text = p_Key;
            LoadLocalString(ref l_Text, p_Owner, p_Key, p_Args);
            return l_Text;
        }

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
                    string l_Root = HttpRuntime.AppDomainAppPath;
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
