/*
 * Tests the host program as a separate process, exchanging framed messages over stdin and stdout.
 * Frame builds each request; RunHost copies the built host into a new folder, starts it with the
 * whole input, and collects its output and exit code; Replies splits that output back into
 * strings. Because HOME and XDG_DATA_HOME point at the test's folder, the "Browser Links" folder
 * the tests inspect is created inside it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Xunit;

namespace VelriTro.Tests
{
    public class HostProcessTests
    {
        /// <summary>
        /// A message is a 4-byte length in the platform's byte order, followed by the UTF-8 body.
        /// For example, "\"kept\"" is 6 bytes, so on a little-endian machine it is sent as 6,0,0,0
        /// and then those 6 bytes.
        /// </summary>
        internal static byte[] Frame(string json)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            return BitConverter.GetBytes(body.Length).Concat(body).ToArray();
        }

        /// <summary>Runs a copy of the built host in a folder of its own, feeds it stdin and returns its stdout.</summary>
        internal static (byte[] Output, int ExitCode) RunHost(string folder, byte[] input)
        {
            // File.Copy does not overwrite, so the folder has to be new for each call. Each test
            // gets one from CreateTempSubdirectory.
            foreach (string file in Directory.EnumerateFiles(AppContext.BaseDirectory, "*.*")
                         .Where(f => Path.GetFileName(f).StartsWith("VelriTro.HostProcess.") || Path.GetFileName(f) == "WelmeLio.Core.dll"))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }

            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(folder, "VelriTro.HostProcess.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["HOME"] = folder;
            start.Environment["XDG_DATA_HOME"] = folder;

            using Process host = Process.Start(start);
            host.StandardInput.BaseStream.Write(input);
            // Closing stdin ends the host's input after the last frame, so stdout reaches its end
            // and CopyTo returns.
            host.StandardInput.Close();
            MemoryStream output = new MemoryStream();
            host.StandardOutput.BaseStream.CopyTo(output);
            host.StandardError.ReadToEnd();
            // Fails the test if the host takes longer than 30 seconds to exit.
            Assert.True(host.WaitForExit(30000));
            return (output.ToArray(), host.ExitCode);
        }

        /// <summary>
        /// Reads frames the way Frame writes them and decodes each body as a JSON string. A body
        /// that is not a JSON string throws.
        /// </summary>
        private static string[] Replies(byte[] output)
        {
            var replies = new System.Collections.Generic.List<string>();
            for (int i = 0; i < output.Length; )
            {
                int length = BitConverter.ToInt32(output, i);
                replies.Add(JsonSerializer.Deserialize<string>(Encoding.UTF8.GetString(output, i + 4, length)));
                i += 4 + length;
            }
            return replies.ToArray();
        }

        [Fact]
        public void HostProcess_WritesEachMessageToItsOwnFileInBrowserLinks()
        {
            string folder = Directory.CreateTempSubdirectory("velritro-host").FullName;
            string first = "{\"location\":\"https://example.com/\",\"text\":\"Example\"}";

            // The first body is the JSON object serialized once more as a JSON string. The host is
            // expected to write the decoded text, so the file content equals first.
            var run = RunHost(folder, Frame(JsonSerializer.Serialize(first)).Concat(Frame("\"second message\"")).ToArray());

            Assert.Equal(0, run.ExitCode);
            Assert.Equal(new[] { "SUCESS", "SUCESS" }, Replies(run.Output));
            // Files are sorted by name so they can be compared with the order the messages were
            // sent in.
            string[] texts = Directory.GetFiles(Path.Combine(folder, "Browser Links"), "*.json").OrderBy(f => f)
                .Select(f => File.ReadAllText(f).Trim()).ToArray();
            Assert.Equal(new[] { first, "second message" }, texts);
        }

        [Fact]
        public void HostProcess_EndsOnAMessageThatIsNoJSONString()
        {
            string folder = Directory.CreateTempSubdirectory("velritro-host").FullName;

            // 12345 is a JSON number, not a string. The host replies once, stops at that frame and
            // exits with an error, so the third frame gets no reply and no file.
            var run = RunHost(folder, Frame("\"kept\"").Concat(Frame("12345")).Concat(Frame("\"never read\"")).ToArray());

            Assert.NotEqual(0, run.ExitCode);
            Assert.Equal(new[] { "SUCESS" }, Replies(run.Output));
            Assert.Single(Directory.GetFiles(Path.Combine(folder, "Browser Links")));
        }
    }
}
