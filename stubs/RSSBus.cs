/*
 * Stand-in for the RSSBus scripting engine API that hosts this project's operations and
 * formatters; the engine itself is not part of this project. Only the members that the project
 * calls are here: a context with named inputs (single and array values), output items that are
 * kept once pushed, items as ordered attribute lists, the call of a feed through another
 * operation, and an engine handle that runs an operation or formatter by name on an input item,
 * filling the inputs left out with the defaults that its Info() declares.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace RSSBus
{
    public interface RSBOperation { void Exec(RSBContext ctx); String Info(); }
    public interface RSBFormatter { String Format(String value, String[] param); String Info(); }
    public interface RSBCallback { void FireItem(RSBItem item); }
    public interface RSBFileService { object Open(string path, string mode, bool binary); object OpenWrite(string path, string mode, bool binary); }

    /// <summary>A file opened through the engine's file service.</summary>
    public class FileHandle
    {
        private readonly FileStream stream;

        public FileHandle(FileStream stream) { this.stream = stream; }

        /// <summary>Writes the bytes.</summary>
        public void V(byte[] data) { stream.Write(data, 0, data.Length); }

        /// <summary>Reads up to count bytes; 0 at the end.</summary>
        public int U(byte[] buffer, int offset, int count) { return stream.Read(buffer, offset, count); }

        /// <summary>The file's length.</summary>
        public int tK() { return (int)stream.Length; }

        /// <summary>Closes the file.</summary>
        public void tN() { stream.Dispose(); }
    }

    /// <summary>The engine's "file.service": files on the local disk.</summary>
    public class LocalFileService : RSBFileService
    {
        public object Open(string path, string mode, bool binary) { return new FileHandle(File.OpenRead(path)); }
        public object OpenWrite(string path, string mode, bool binary) { return new FileHandle(File.Create(path)); }
    }

    public class RSBException : Exception
    {
        public RSBException(string code, string message) : base(message) { Code = code; }
        public string Code { get; private set; }
    }

    /// <summary>An ordered set of attributes, each holding one or more values.</summary>
    public class RSBItem
    {
        private readonly List<KeyValuePair<string, List<string>>> attrs = new List<KeyValuePair<string, List<string>>>();

        private List<string> Find(string name)
        {
            foreach (KeyValuePair<string, List<string>> a in attrs)
                if (string.Equals(a.Key, name, StringComparison.OrdinalIgnoreCase)) return a.Value;
            return null;
        }

        public string GetAttr(string name) { return GetAttr(name, 0); }

        public string GetAttr(string name, int index)
        {
            List<string> values = Find(name);
            return values != null && index < values.Count ? values[index] : null;
        }

        public int GetAttrCount(string name) { List<string> values = Find(name); return values == null ? 0 : values.Count; }

        public void SetAttr(string name, string value)
        {
            List<string> values = Find(name);
            if (values == null) attrs.Add(new KeyValuePair<string, List<string>>(name, values = new List<string>()));
            else values.Clear();
            values.Add(value);
        }

        /// <summary>Adds one more value to a name, making it an array value.</summary>
        public void AddAttr(string name, string value)
        {
            List<string> values = Find(name);
            if (values == null) SetAttr(name, value); else values.Add(value);
        }

        /// <summary>Names matching a pattern where * stands for any text, e.g. "param:*".</summary>
        public string[] ListAttrs(string pattern = "*")
        {
            Regex match = new Regex("^" + Regex.Escape(pattern ?? "*").Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
            return attrs.Select(a => a.Key).Where(k => match.IsMatch(k)).ToArray();
        }

        /// <summary>Removes the attributes under a prefix ("prefix:name"), or all when it is null.</summary>
        public void ClearAttrs(string prefix)
        {
            attrs.RemoveAll(a => prefix == null || a.Key.StartsWith(prefix + ":", StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<KeyValuePair<string, List<string>>> Attributes { get { return attrs; } }

        public override string ToString()
        {
            return string.Join(Environment.NewLine, attrs.Select(a => "  " + a.Key + " = " + string.Join(", ", a.Value)));
        }
    }

    /// <summary>What an operation sees of one call: its input item and the items it pushes.</summary>
    public class RSBContext
    {
        private RSBItem input = new RSBItem();
        private RSBItem output = new RSBItem();
        private RSBItem meta = new RSBItem();
        private readonly Dictionary<string, object> services = new Dictionary<string, object> { { "file.service", new LocalFileService() } };

        /// <summary>Items pushed so far, in order.</summary>
        public List<RSBItem> Pushed { get; } = new List<RSBItem>();

        /// <summary>Called with each pushed item; the example host prints it.</summary>
        public Action<RSBItem> OnPush { get; set; }

        public string GetInput(string name) { return input.GetAttr(name); }
        public RSBItem GetInputItem() { return input; }
        internal void SetInputItem(RSBItem item) { input = item; }
        public void SetInput(string name, string value) { input.AddAttr(name, value); }
        public RSBItem GetOutputItem() { return output; }
        /// <summary>Describes the columns of the items pushed, as prov:column@property attributes.</summary>
        public RSBItem GetMetaItem() { return meta; }
        public void SetOutput(string name, string value) { output.SetAttr(name, value); }
        public RSBItem CreateItem() { return new RSBItem(); }
        public object GetService(string name) { object s; return services.TryGetValue(name, out s) ? s : null; }

        /// <summary>Resolves a path against the current directory.</summary>
        public string MapPath(string path) { return path == null ? null : Path.GetFullPath(path); }

        /// <summary>Clears the output item's attributes under a prefix, or all of them when null.</summary>
        public void Clear(string prefix) { output.ClearAttrs(prefix); }

        public void PushItem(string title, string description)
        {
            if (title != null) output.SetAttr("rss:title", title);
            if (description != null) output.SetAttr("rss:description", description);
            PushItem();
        }

        /// <summary>Keeps the output item as pushed and starts a new one.</summary>
        public void PushItem()
        {
            Pushed.Add(output);
            if (OnPush != null) OnPush(output);
            output = new RSBItem();
        }

        /// <summary>
        /// Runs a feed, given as "ClassName?name=value&amp;...", and hands each item it pushes to
        /// the callback.
        /// </summary>
        public void Call(string feed, RSBItem input, RSBCallback callback, RSBItem meta, RSBItem output)
        {
            string[] parts = (feed ?? "").Split(new[] { '?' }, 2);
            RSBContext inner = new RSBContext();
            foreach (KeyValuePair<string, List<string>> a in input.Attributes)
                foreach (string v in a.Value) inner.SetInput(a.Key, v);
            if (parts.Length > 1)
                foreach (string pair in parts[1].Split('&').Where(p => p.Length > 0))
                {
                    string[] nv = pair.Split(new[] { '=' }, 2);
                    inner.SetInput(Uri.UnescapeDataString(nv[0]), nv.Length > 1 ? Uri.UnescapeDataString(nv[1].Replace('+', ' ')) : "");
                }
            inner.OnPush = callback.FireItem;
            RSBOperation op = EngineHandle.Create(parts[0]) as RSBOperation;
            if (op == null) throw new RSBException("404", "Feed not found: " + parts[0]);
            op.Exec(inner);
        }
    }

    public class RSBUtils
    {
        public static bool HasNoValue(string value) { return string.IsNullOrEmpty(value); }
        public static long GetAsLong(string value) { return long.Parse(value.Trim()); }
        public static int GetAsInt(string value) { return int.Parse(value.Trim()); }

        public static bool GetAsBool(string value)
        {
            if (HasNoValue(value)) return false;
            string v = value.Trim().ToLowerInvariant();
            return v == "true" || v == "yes" || v == "1" || v == "on";
        }

        public static string ExceptionToString(Exception e) { return e.GetType().Name + ": " + e.Message; }
    }

    /// <summary>
    /// Finds the operations and formatters that the engine loads, by class name; an instance runs
    /// them on one context, as the engine does for a caller that sets an input item and calls.
    /// </summary>
    public class EngineHandle
    {
        private readonly RSBContext context = new RSBContext();

        public EngineHandle(string appRoot, string appBin) { }

        public RSBItem CreateItem() { return new RSBItem(); }
        public RSBContext GetContext() { return context; }
        public void SetInput(RSBItem item) { context.SetInputItem(item); }

        /// <summary>Runs an operation, or a formatter on "value" and each "param", whose result is the output's "value".</summary>
        public void Call(string name)
        {
            object target = Create(name);
            if (target == null) throw new RSBException("404", "No operation or formatter named " + name);
            RSBOperation operation = target as RSBOperation;
            if (operation != null) { SetDefaults(operation, context); operation.Exec(context); return; }
            RSBItem input = context.GetInputItem();
            string[] param = Enumerable.Range(0, input.GetAttrCount("param")).Select(i => input.GetAttr("param", i)).ToArray();
            context.SetOutput("value", ((RSBFormatter)target).Format(input.GetAttr("value"), param));
        }

        /// <summary>
        /// Gives each input that the operation's Info() declares with a default, and that the call
        /// leaves out, that default (an array input's name ends in '#' and gets none).
        /// </summary>
        private static void SetDefaults(RSBOperation operation, RSBContext ctx)
        {
            foreach (Match m in Regex.Matches(operation.Info(), @"<input\s+name\s*=\s*'?([^'#\s/>]+)'?\s[^>]*?\bdefault\s*=\s*'([^']+)'"))
                if (ctx.GetInput(m.Groups[1].Value) == null) ctx.SetInput(m.Groups[1].Value, m.Groups[2].Value);
        }

        public RSBItem tG() { return CreateItem(); }
        public RSBContext tW() { return GetContext(); }
        public void tB(string name) { Call(name); }
        public void tR(RSBItem item) { SetInput(item); }

        public static Type Find(string name)
        {
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                    if (!t.IsAbstract && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)
                        && (typeof(RSBOperation).IsAssignableFrom(t) || typeof(RSBFormatter).IsAssignableFrom(t)))
                        return t;
            }
            return null;
        }

        public static object Create(string name)
        {
            Type t = Find(name);
            return t == null ? null : Activator.CreateInstance(t);
        }
    }
}
