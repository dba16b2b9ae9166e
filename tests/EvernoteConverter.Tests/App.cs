using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvernoteConverter.Tests
{
    /// <summary>Starts the program as its users do, from Main.storyboard, driven by terminal
    /// commands, with HOME (config file, Desktop and logs) in a folder of the test's own.</summary>
    public sealed class App : IDisposable
    {
        public App()
        {
            Home = Path.Combine(Path.GetTempPath(), "ec-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Home, "Desktop"));
            Directory.CreateDirectory(Output);
            Environment.SetEnvironmentVariable("HOME", Home);
        }

        public string Home { get; }
        public string Output => Path.Combine(Home, "out");
        public static string Data(string name) => Path.Combine(AppContext.BaseDirectory, "Data", name);
        public string LogFolder => Path.Combine(Home, "Desktop", "TalsaTix", "EvernoteConverter");
        public string SavingLog => File.ReadAllText(Path.Combine(LogFolder, "SavingLog.txt"));
        public string ErrorLog => File.ReadAllText(Path.Combine(LogFolder, "ErrorLog.txt"));
        public ViewController Main { get; private set; }

        /// <summary>Runs the program on these input lines and returns what it printed.</summary>
        public string Run(params string[] lines)
        {
            var writer = new StringWriter();
            NSApplication.Run(new StringReader(string.Join("\n", lines) + "\n"), writer);
            Main = NSApplication.Windows.OfType<ViewController>().First();
            return writer.ToString();
        }

        /// <summary>The lines that add the files and scan them (pages 1 and 2).</summary>
        public static IEnumerable<string> Scan(params string[] files) =>
            new[] { "click Add Files" }.Concat(files).Concat(new[] { "", "click Next", "wait NextButton" });

        /// <summary>The lines that export the ticked files as this type into Output (pages 3, 4).</summary>
        public IEnumerable<string> Export(string type) => new[]
        {
            "click Next", "pick PopupExportType " + type, "click Browse", Output, "", "click Export", "wait BackButton", "show"
        };

        /// <summary>The files the export wrote, relative to its dated folder.</summary>
        public List<string> Written() => Directory.GetDirectories(Output).SelectMany(d =>
            Directory.GetFiles(d, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(d, f))).OrderBy(f => f, StringComparer.Ordinal).ToList();

        public void Dispose()
        {
            Directory.Delete(Home, true);
        }
    }
}
