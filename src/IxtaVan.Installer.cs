/*
 * Unpacks an embedded zip resource into a per-version folder under a root directory, then starts
 * the unpacked executable with this process's arguments re-quoted and returns without waiting for
 * it. A ".ready" marker, written only after extraction succeeds, and the executable's presence
 * decide whether later runs skip extraction. Any exception is shown in a message box and gives
 * exit code 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

internal static class Program
{
    private const string AppVersion = "1.0.0";

    [STAThread]
    private static int Main(string[] args)
    {
        try
        {
            // A whitespace-only value counts as unset and falls back to LocalApplicationData.
            string rootDir = Environment.GetEnvironmentVariable("IXTAVAN_HOME");
            if (string.IsNullOrWhiteSpace(rootDir))
            {
                rootDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "MimeVia");
            }

            string stateDir = Path.Combine(rootDir, "v" + AppVersion);
            string readyFlag = Path.Combine(stateDir, ".ready");
            string exePath = Path.Combine(stateDir, "MimeVia.exe");

            Directory.CreateDirectory(rootDir);

            // A missing marker may mean an earlier extraction was cut short, so the whole version
            // folder is deleted and rebuilt.
            if (!File.Exists(readyFlag) || !File.Exists(exePath))
            {
                if (Directory.Exists(stateDir))
                {
                    Directory.Delete(stateDir, true);
                }

                Directory.CreateDirectory(stateDir);

                using (Stream payload = Assembly.GetExecutingAssembly().GetManifestResourceStream("app.zip"))
                {
                    if (payload == null)
                    {
                        MessageBox.Show("Pacote interno não encontrado.", "ElmeVex", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return 1;
                    }

                    // The resource is first copied to a uniquely named file, because ZipFile
                    // extracts from a path; the finally block removes that file whether extraction
                    // succeeds or fails.
                    string tempZip = Path.Combine(rootDir, "pkg_" + Guid.NewGuid().ToString("N") + ".zip");
                    try
                    {
                        using (var target = File.Create(tempZip))
                        {
                            payload.CopyTo(target);
                        }

                        ZipFile.ExtractToDirectory(tempZip, stateDir);
                        File.WriteAllText(readyFlag, AppVersion);
                    }
                    finally
                    {
                        if (File.Exists(tempZip))
                        {
                            File.Delete(tempZip);
                        }
                    }
                }
            }

            var info = new ProcessStartInfo();
            info.FileName = exePath;
            info.Arguments = BuildArguments(args);
            info.WorkingDirectory = rootDir;
            info.UseShellExecute = false;

            // Returning 0 means only that the child was started, not that it succeeded.
            Process.Start(info);
            return 0;
        }
        catch (Exception ex)
        {
            MessageBox.Show("Erro ao iniciar ElmeVex: " + ex.Message, "ElmeVex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return 1;
        }
    }

    /// <summary>
    /// Quotes each argument so it survives command-line parsing. Backslashes before a quote are
    /// doubled and the quote is escaped, so a\"b becomes "a\\\"b". Trailing backslashes are
    /// doubled, so c:\d\ becomes "c:\d\\". A null entry becomes "".
    /// </summary>
    private static string BuildArguments(string[] args)
    {
        if (args == null || args.Length == 0)
        {
            return "";
        }

        string[] escaped = new string[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            string arg = Regex.Replace(args[i] ?? "", @"(\\*)""", @"$1$1\""");
            arg = Regex.Replace(arg, @"(\\+)$", "$1$1");
            escaped[i] = '"' + arg + '"';
        }

        return string.Join(" ", escaped);
    }
}
