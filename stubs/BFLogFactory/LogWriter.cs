// Stand-in for the maker's logging library BFLogFactory: LogWriter(name) appends readable lines,
// objects as JSON, to logs/<name>.log beside the running program.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace BFLogFactory
{
    public class LogWriter
    {
        private static readonly object Lock = new object();
        private readonly string path;

        public LogWriter(string name)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            Directory.CreateDirectory(folder);
            path = Path.Combine(folder, name + ".log");
        }

        public void Error(params object[] items) => Write("ERROR", items);

        public void Info(params object[] items) => Write("INFO", items);

        private void Write(string level, object[] items)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " " + string.Join(" | ", items.Select(Text));
            lock (Lock) File.AppendAllText(path, line + Environment.NewLine);
        }

        private static string Text(object item)
        {
            if (item is object[] items) return string.Join(" | ", items.Select(Text));
            if (item is System.Data.DataRow row) item = row.ItemArray;
            if (item == null || item is string || item is Exception) return Convert.ToString(item);
            try
            {
                return JsonConvert.SerializeObject(item, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
            }
            catch (Exception)
            {
                return item.ToString();
            }
        }
    }
}
