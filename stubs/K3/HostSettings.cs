// Stand-in for the KIS/K3 client's account and user context: reads K3Host.xml beside this assembly and keeps the host's log
// (one tab-separated row per log entry, message shown or help request).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Kingdee.K3.Com
{
    public static class HostSettings
    {
        static readonly object gate = new object();
        static XElement root;

        /// <summary>The folder of this assembly as installed (CodeBase: test runners run a shadow copy elsewhere).</summary>
        public static string Folder { get { return Path.GetDirectoryName(new Uri(typeof(HostSettings).Assembly.CodeBase).LocalPath); } }

        static XElement Root
        {
            get
            {
                lock (gate)
                    return root ?? (root = XDocument.Load(Path.Combine(Folder, "K3Host.xml")).Root);
            }
        }

        public static string Get(string name) { return (string)Root.Element(name) ?? ""; }

        /// <summary>The host's PropsString: the ADO connection string in braces, then the user and station.</summary>
        public static string PropsString
        {
            get
            {
                return string.Format("ConnectString={{{0}}};UserID={1};UserName={2};AcctID={3};IP={4};MachineName={5};",
                    Get("ConnectionString"), Get("UserID"), Get("UserName"), Get("AcctID"),
                    GetProfile("TerminalIP", "Base", "127.0.0.1"), Environment.MachineName);
            }
        }

        public static string GetProfile(string key, string section, string defaultValue)
        {
            var e = Profile(key, section);
            return e == null ? defaultValue : e.Value;
        }

        public static void SetProfile(string key, string section, string value)
        {
            lock (gate)
            {
                var e = Profile(key, section);
                if (e == null) Root.Add(e = new XElement("Profile", new XAttribute("section", section), new XAttribute("key", key)));
                e.Value = value ?? "";
                Root.Document.Save(Path.Combine(Folder, "K3Host.xml"));
            }
        }

        static XElement Profile(string key, string section)
        {
            return Root.Elements("Profile").FirstOrDefault(e => string.Equals((string)e.Attribute("key"), key, StringComparison.OrdinalIgnoreCase)
                && string.Equals((string)e.Attribute("section"), section, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Access mask bits granted to the user on (objectType, objectId); 0 when none is set.</summary>
        public static long AccessMask(int objectType, int objectId)
        {
            var e = Root.Elements("Access").FirstOrDefault(a => (int)a.Attribute("objectType") == objectType && (int)a.Attribute("objectId") == objectId);
            return e == null ? 0 : (long)e.Attribute("mask");
        }

        public static string PrintFolder
        {
            get
            {
                string dir = Path.Combine(Folder, Get("PrintFolder"));
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void Log(string source, params object[] fields)
        {
            string row = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + source + "\t" +
                string.Join("\t", fields.Select(f => Convert.ToString(f).Replace("\t", " ").Replace("\r", " ").Replace("\n", " ")));
            lock (gate)
                File.AppendAllText(Path.Combine(Folder, Get("LogFile")), row + Environment.NewLine);
        }
    }
}
