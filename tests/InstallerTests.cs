using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Each test runs the built installer under Mono; the MimeVia stand-in prints its working
// directory and then its arguments, one a line.
public class InstallerTests
{
    private static string[] Launch(string home, string arguments)
    {
        var info = new ProcessStartInfo("mono", "IxtaVan.Installer.exe " + arguments);
        info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.EnvironmentVariables["IXTAVAN_HOME"] = home;
        using (Process process = Process.Start(info))
        {
            // The launched MimeVia.exe shares this pipe, so reading to its end waits for it too.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output.Replace("\r", "").Split('\n');
        }
    }

    private static string NewHome()
    {
        return Path.Combine(Path.GetTempPath(), "ixtavan-" + Guid.NewGuid().ToString("N"));
    }

    [Fact]
    public void FirstLaunchUnpacksAndPassesArgumentsThrough()
    {
        string home = NewHome();
        string[] lines = Launch(home, "\"a b\" \"say \\\"hi\\\"\" \"dir\\\\\" \"\"");

        Assert.Equal(new[] { home, "a b", "say \"hi\"", "dir\\", "", "" }, lines);
        Assert.Equal("1.0.0", File.ReadAllText(Path.Combine(home, "v1.0.0", ".ready")));
        Assert.Empty(Directory.GetFiles(home, "pkg_*.zip"));
    }

    [Fact]
    public void LaterLaunchUnpacksAgainOnlyOnceReadyIsGone()
    {
        string home = NewHome();
        string extra = Path.Combine(home, "v1.0.0", "extra.txt");
        Launch(home, "");
        File.WriteAllText(extra, "");

        Launch(home, "");
        Assert.True(File.Exists(extra));

        File.Delete(Path.Combine(home, "v1.0.0", ".ready"));
        Launch(home, "");
        Assert.False(File.Exists(extra));
    }
}
