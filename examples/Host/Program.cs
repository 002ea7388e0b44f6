/*
 * Main builds one HostSetup and runs every command against that same host, so a value changed by
 * `set` is what a later `get`, `encode` or `service` sees in the same run. The argument list is
 * cut into commands at each "--". Run picks the verb and checks its argument count. Attribute
 * paths go through HostSetup.GetElement, and results print through Format and ToHex. The first
 * command that fails ends the program with exit code 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;

namespace Host
{
    /// <summary>
    /// The start. Verbs (several in one run, separated by "--"):
    ///   service &lt;id&gt; [args]        run a service as the frame does and print its result array
    ///                                (an argument naming an FdtDtmContextPhase member is passed as that phase)
    ///   get &lt;path&gt;                  print an attribute ("MDL#Environment|CFG#…|PRM#…|ATB#value")
    ///   set &lt;path&gt; &lt;value&gt;          change an attribute from its text
    ///   encode &lt;path&gt;...            encode a file content of these attributes with the file encoder (bytes in hex)
    ///   decode &lt;hex&gt; &lt;path&gt;...      ask the file encoder whether the data fits the file content; if so write it in
    ///   show &lt;panel or dialog id&gt; [args]   open a panel (ATV320DriveV1GridPanel [dataSet], AntiJam) or a dialog box in a window
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms windows and modal dialog boxes, opened by `show`, need the main thread in
        /// a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // With no arguments it prints the usage and returns before any host is built.
            if (args.Length == 0)
            {
                Console.WriteLine("usage: Host.exe <verb> [args] [-- <verb> [args]]...  verbs: service, get, set, encode, decode, show");
                return 1;
            }
            HostSetup host = HostSetup.Create();
            var command = new List<string>();
            // The appended "--" flushes the last command. For example, "get X -- set X 5" gives
            // two commands. Repeated "--" yield empty commands, which the Count check skips.
            foreach (string arg in args.Concat(new[] { "--" }))
            {
                if (arg != "--") { command.Add(arg); continue; }
                // A command that fails returns 1 at once, and the commands after it never run.
                if (command.Count > 0 && !Run(host, command)) return 1;
                command.Clear();
            }
            return 0;
        }

        private static bool Run(HostSetup host, List<string> command)
        {
            // command[0] is the verb and is always present, because empty commands never reach
            // Run; `a` holds the verb's arguments.
            string[] a = command.Skip(1).ToArray();
            switch (command[0])
            {
                case "service":
                    // A wrong argument count breaks out of the switch to the "bad command" message
                    // and returns false.
                    if (a.Length < 1) break;
                    // When no device owns the service, ExecuteService returns null, which Format
                    // prints as "null"; the command still counts as a success.
                    object[] result = host.ExecuteService(a[0], a.Skip(1).Select(ToArgument).ToArray());
                    Console.WriteLine(a[0] + " -> " + Format(result));
                    return true;
                case "get":
                    if (a.Length != 1) break;
                    IAttribute attribute = Attribute(host, a[0]);
                    if (attribute == null) return false;
                    Console.WriteLine(a[0] + " = " + attribute.AsString());
                    return true;
                case "set":
                    if (a.Length != 2) break;
                    attribute = Attribute(host, a[0]);
                    if (attribute == null) return false;
                    // The result of ChangeFromString is also Run's result, so a refused value
                    // prints the current value with "(refused …)" and stops the run.
                    bool changed = attribute.ChangeFromString(null, a[1]);
                    Console.WriteLine(a[0] + " = " + attribute.AsString() + (changed ? "" : " (refused " + a[1] + ")"));
                    return changed;
                case "encode":
                    if (a.Length < 1) break;
                    IFileContent content = Content(host, a);
                    if (content == null) return false;
                    Console.WriteLine("encoded: " + ToHex(host.FileEncoder.EncodeContent(content)));
                    return true;
                case "show":
                    if (a.Length < 1) break;
                    // Only the two known panel ids open a window, and the grid's data set defaults
                    // to "RAM". Any other id is shown as a dialog box through the functions
                    // manager.
                    Form window = a[0] == GridPanelSetup.PanelId ? GridPanelSetup.CreateWindow(host, a.Length > 1 ? a[1] : "RAM")
                        : a[0] == AntiJamSetup.PanelId ? AntiJamSetup.CreateWindow(host) : null;
                    // Application.Run blocks until the window is closed.
                    if (window != null) { Application.Run(window); return true; }
                    Console.WriteLine(a[0] + " -> " + Format(host.Functions.DisplayComplexDialogBox(a[0], ProtectionAndSystemSetup.DialogData(host, a[0], a.Skip(1).ToArray()))));
                    return true;
                case "decode":
                    if (a.Length < 2) break;
                    // The paths come after the hex string, so `a` is skipped by one.
                    content = Content(host, a.Skip(1));
                    if (content == null) return false;
                    byte[] data = FromHex(a[0]);
                    // A refusal is printed but returns true, so the following commands still run.
                    if (!host.FileEncoder.CanWriteData(content, data))
                    {
                        Console.WriteLine("refused: " + data.Length + " bytes for " + content.GetContent().Count + " attributes");
                        return true;
                    }
                    host.FileEncoder.WriteInFile(content, data);
                    Console.WriteLine("written:");
                    // The attributes are read back after the write to show the values they now
                    // hold.
                    foreach (FileContentElement element in content.GetContent())
                        Console.WriteLine("  " + element.GetAttribute().Path + " = " + element.GetAttribute().AsString());
                    return true;
            }
            Console.WriteLine("bad command: " + string.Join(" ", command));
            return false;
        }

        private static IAttribute Attribute(HostSetup host, string path)
        {
            // An element that exists but is not an IAttribute is reported the same way as a
            // missing path.
            IAttribute attribute = host.GetElement(path) as IAttribute;
            if (attribute == null) Console.WriteLine("no attribute at " + path);
            return attribute;
        }

        private static IFileContent Content(HostSetup host, IEnumerable<string> paths)
        {
            var attributes = new List<IAttribute>();
            foreach (string path in paths)
            {
                IAttribute attribute = Attribute(host, path);
                // One unknown path drops the whole content rather than encoding only the rest.
                if (attribute == null) return null;
                attributes.Add(attribute);
            }
            return new FileContent("File", attributes);
        }

        private static object ToArgument(string text)
        {
            FdtDtmContextPhase phase;
            // Checking the exact member names first keeps numeric text such as "1" a string, since
            // Enum.TryParse alone would turn it into a phase.
            if (Enum.GetNames(typeof(FdtDtmContextPhase)).Contains(text) && Enum.TryParse(text, out phase)) return phase;
            return text;
        }

        /// <summary>Nested arrays as [a;b;[c;d]].</summary>
        public static string Format(object value)
        {
            if (value == null) return "null";
            // Strings are tested before IEnumerable because a string is enumerable and would
            // otherwise print as a list of characters.
            if (value is string) return (string)value;
            IEnumerable list = value as IEnumerable;
            if (list != null) return "[" + string.Join(";", list.Cast<object>().Select(Format)) + "]";
            // With the invariant culture, numbers print alike on every locale. For example, new
            // object[] { 1, "a", new[] { 2, 3 } } gives "[1;a;[2;3]]".
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string ToHex(byte[] bytes)
        {
            // "X2" gives two uppercase digits per byte, so { 0x0A, 0xFF } becomes "0AFF".
            return string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        private static byte[] FromHex(string hex)
        {
            // An odd trailing character is ignored, so "ABC" gives the single byte 0xAB. A non-hex
            // pair makes byte.Parse throw a FormatException.
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber);
            return bytes;
        }
    }
}
