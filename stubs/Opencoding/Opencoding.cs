// Stand-in for the Opencoding debug console (Opencoding.CommandHandlerSystem, Opencoding.Console):
// [CommandHandler] methods are registered by name and run from a command line. The engine stand-in's
// console hook (UnityEngine.Engine.ConsoleHandler) is pointed at DebugConsole.Execute, so a
// `console <command line>` input line runs a command; `help` lists them. Like the console window,
// DebugConsole keeps the log lines (Application.logMessageReceived) in Lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Opencoding.CommandHandlerSystem
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public class CommandHandlerAttribute : Attribute
    {
        public string Name;
        public string Description;
        public CommandHandlerAttribute() { }
        public CommandHandlerAttribute(string name) { Name = name; }
    }

    /// <summary>Names the method (on the given type) that lists the suggestions for a parameter.</summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class AutocompleteAttribute : Attribute
    {
        public readonly Type Type;
        public readonly string MethodName;
        public AutocompleteAttribute(Type type, string methodName) { Type = type; MethodName = methodName; }
    }

    public static class CommandHandlers
    {
        internal class Command
        {
            public string Name, Description;
            public MethodInfo Method;
            public object Target;
        }

        internal static readonly Dictionary<string, Command> commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Registers the static [CommandHandler] methods of the type.</summary>
        public static void RegisterCommandHandlers(Type type) => Register(type, null);

        /// <summary>Registers the [CommandHandler] methods of the object (instance and static).</summary>
        public static void RegisterCommandHandlers(object obj)
        {
            if (obj is Type t) Register(t, null);
            else if (obj != null) Register(obj.GetType(), obj);
        }

        public static void UnregisterCommandHandlers(object obj)
        {
            foreach (var c in commands.Values.Where(c => c.Target == obj || (obj is Type t && c.Method.DeclaringType == t)).ToList())
                commands.Remove(c.Name);
        }

        private static void Register(Type type, object target)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
            foreach (MethodInfo m in type.GetMethods(flags))
            {
                var attr = m.GetCustomAttribute<CommandHandlerAttribute>();
                if (attr == null || (!m.IsStatic && target == null)) continue;
                string name = string.IsNullOrEmpty(attr.Name) ? m.Name : attr.Name;
                commands[name] = new Command { Name = name, Description = attr.Description, Method = m, Target = m.IsStatic ? null : target };
            }
        }

        /// <summary>Runs a command line: the command name, then its arguments (quotes group words).</summary>
        public static bool Execute(string commandLine, out string error)
        {
            error = null;
            List<string> words = Split(commandLine);
            if (words.Count == 0) { error = "No command given"; return false; }
            if (!commands.TryGetValue(words[0], out Command cmd)) { error = $"Unknown command '{words[0]}'. Type 'help' for the list of commands."; return false; }
            ParameterInfo[] ps = cmd.Method.GetParameters();
            int given = words.Count - 1;
            int required = ps.Count(p => !p.IsOptional);
            if (given < required || given > ps.Length) { error = $"'{cmd.Name}' takes {Usage(cmd)}"; return false; }
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                if (i >= given) { args[i] = ps[i].DefaultValue; continue; }
                if (!TryConvert(words[i + 1], ps[i].ParameterType, out args[i]))
                {
                    error = $"'{words[i + 1]}' is not a valid {ps[i].ParameterType.Name} for parameter '{ps[i].Name}' of '{cmd.Name}' ({Usage(cmd)})";
                    return false;
                }
            }
            object result = cmd.Method.Invoke(cmd.Target, args);
            if (result != null) Console.DebugConsole.Log(result.ToString());
            return true;
        }

        internal static string Usage(Command c)
        {
            var ps = c.Method.GetParameters();
            if (ps.Length == 0) return "no arguments";
            return string.Join(" ", ps.Select(p => p.IsOptional ? $"[{p.Name}:{p.ParameterType.Name}={p.DefaultValue}]" : $"<{p.Name}:{p.ParameterType.Name}>"));
        }

        private static bool TryConvert(string s, Type type, out object value)
        {
            value = null;
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (t == typeof(string)) value = s;
                else if (t.IsEnum)
                {
                    if (!Enum.TryParse(t, s, true, out value) || !Enum.IsDefined(t, value)) return false;
                }
                else if (t == typeof(bool))
                {
                    if (s == "1") value = true;
                    else if (s == "0") value = false;
                    else if (bool.TryParse(s, out bool b)) value = b;
                    else return false;
                }
                else value = Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception) { return false; }
        }

        private static List<string> Split(string line)
        {
            var words = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line ?? "")
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted) { if (any) words.Add(sb.ToString()); sb.Clear(); any = false; }
                else { sb.Append(ch); any = true; }
            }
            if (any) words.Add(sb.ToString());
            return words;
        }
    }
}

namespace Opencoding.Console
{
    using Opencoding.CommandHandlerSystem;

    public static class DebugConsole
    {
        /// <summary>Whether the console window is open (nothing is drawn here).</summary>
        public static bool IsVisible { get; set; }

        /// <summary>The log lines the console window shows, oldest first (the last 1000).</summary>
        public static readonly List<string> Lines = new List<string>();

        /// <summary>Points the engine stand-in's console hook here as soon as this assembly loads.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            UnityEngine.Engine.ConsoleHandler = Execute;
            UnityEngine.Application.logMessageReceived += (text, stackTrace, type) =>
            {
                lock (Lines)
                {
                    Lines.Add(type == UnityEngine.LogType.Log ? text : $"{type}: {text}");
                    if (Lines.Count > 1000) Lines.RemoveAt(0);
                }
            };
        }

        public static void Log(string message) => UnityEngine.Debug.Log(message);
        public static void LogWarning(string message) => UnityEngine.Debug.LogWarning(message);
        public static void LogError(string message) => UnityEngine.Debug.LogError(message);

        /// <summary>Runs a console command line; errors are printed as the console prints them.</summary>
        public static void Execute(string commandLine)
        {
            string line = (commandLine ?? "").Trim();
            if (line.Equals("help", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var c in CommandHandlers.commands.Values.OrderBy(c => c.Name))
                    Log($"{c.Name} {CommandHandlers.Usage(c)}{(string.IsNullOrEmpty(c.Description) ? "" : " - " + c.Description)}");
                return;
            }
            try
            {
                if (!CommandHandlers.Execute(line, out string error)) LogError(error);
            }
            catch (TargetInvocationException e)
            {
                LogError($"Command '{line}' failed: {e.InnerException}");
            }
        }
    }
}
