using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// Links that open the game, through the start's url command, with the item grant stand-in (stubs/ItemGrant)
// served by this process and named in the run's UserConfig.txt. The grant's answer comes on the wall clock,
// not in frames, so the start reads its commands from standard input and the screen is asked for once the
// game has logged the answer.
public class LinkTests
{
    [Fact]
    public async Task HttpLinkOpensItsAddressAndItemLinkIsRefusedByTheGrantServer()
    {
        string dataDir = HostRun.NewDataDir();
        using (ItemGrantServer server = new ItemGrantServer())
        {
            File.WriteAllText(Path.Combine(dataDir, "UserConfig.txt"), "ItemGrantAddress=" + server.Address + "\n");
            ProcessStartInfo info = HostRun.StartInfo(dataDir, string.Empty);
            info.RedirectStandardInput = true;
            using (Process process = Process.Start(info))
            {
                StringBuilder output = new StringBuilder();
                Task<bool> answered = Task.Run(() =>
                {
                    for (string line = process.StandardOutput.ReadLine(); line != null; line = process.StandardOutput.ReadLine())
                    {
                        output.AppendLine(line);
                        if (line.StartsWith("error response:"))
                        {
                            return true;
                        }
                    }
                    return false;
                });
                process.StandardInput.Write("wait 0.01\nurl http://example.com/news?a=1\nwait 1\nurl legend://Items/42\nwait 0.1\n");
                process.StandardInput.Flush();
                bool gotAnswer = await Task.WhenAny(answered, Task.Delay(TimeSpan.FromSeconds(60))) == answered && await answered;
                process.StandardInput.Write("screen\nquit\n");
                process.StandardInput.Close();
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                }
                await answered;
                output.Append(process.StandardOutput.ReadToEnd());
                Directory.Delete(dataDir, true);

                string text = output.ToString();
                Assert.True(gotAnswer, text);
                Assert.Contains("OpenURL: http://example.com/news?a=1", text);
                Assert.Contains("item url: " + server.Address + "?id=42&app=", text);
                Assert.Contains("error response: item 42 is not granted", text);
                string[] screens = HostRun.Screens(text);
                Assert.Equal(2, screens.Length);
                Assert.DoesNotContain("\"Item\"", screens[1]);
            }
        }
    }
}
