// Stand-in for the CaiNiao print ActiveX ("CaiNiaoPrint.CaiNiaoPrintX"): collects a print task (printer, identity, mode,
// data, styles and the content of each page) and writes it as a text file into the host's print folder on PREVIEW/PRINT.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Kingdee.K3.Com
{
    [ProgId("CaiNiaoPrint.CaiNiaoPrintX")]
    public class CaiNiaoPrintX
    {
        readonly StringBuilder job = new StringBuilder();
        string taskName;
        int pages;

        public void PRINT_INITA(string top, string left, string width, string height, string strTaskName)
        {
            job.Clear();
            taskName = strTaskName;
            pages = 1;
            job.AppendFormat("TASK\t{0}\ttop={1}\tleft={2}\twidth={3}\theight={4}", strTaskName, top, left, width, height).AppendLine();
        }

        public bool SET_PRINTER_INDEXA(string printerName) { return Line("PRINTER", printerName); }
        public bool SET_PRINT_IDENTITY(string identity) { return Line("IDENTITY", identity); }
        public bool SET_PRINT_MODE(string mode, object value) { return Line("MODE", mode, value); }
        public bool ADD_PRINT_DATA(string name, object data) { return Line("DATA", name, data); }
        public bool SET_PRINT_STYLEA(object item, string style, object value) { return Line("STYLE", item, style, value); }
        public bool SET_PRINT_CONTENT(string name, object value) { return Line("CONTENT", name, value); }

        public bool NEWPAGEA()
        {
            pages++;
            return Line("PAGE", pages);
        }

        public int PREVIEW() { return Write("preview") ? 1 : 0; }
        public bool PRINT() { return Write("print"); }
        public bool PRINTA() { return Write("print"); }

        bool Line(string kind, params object[] values)
        {
            job.Append(kind);
            foreach (var v in values) job.Append('\t').Append(Convert.ToString(v).Replace("\r", "\\r").Replace("\n", "\\n"));
            job.AppendLine();
            return true;
        }

        bool Write(string mode)
        {
            if (taskName == null) return false;
            string file = Path.Combine(HostSettings.PrintFolder, mode + "_" + taskName + ".txt");
            File.WriteAllText(file, job.ToString(), Encoding.UTF8);
            HostSettings.Log("CaiNiaoPrint", mode, taskName, pages, file);
            return true;
        }
    }
}
