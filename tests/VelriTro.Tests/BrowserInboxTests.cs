/*
 * Runs the browser host once to leave a link message in a temporary folder. It then watches that
 * folder's "Browser Links" inbox with BrowserLinksInbox, bound to a fresh Landing Zone document,
 * and writes a second message file while watching. A semaphore released by the inbox callback lets
 * the test wait for each arrival in turn. Both URLs must end up filed only in the Landing Zone
 * folder, with the inbox left empty.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using VelriTro.Engine.Document;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.Services;
using Xunit;

namespace VelriTro.Tests
{
    [Collection("LandingZone")] // DocumentMacrosLZ.LandingZone is one static value
    public class BrowserInboxTests
    {
        /// <summary>
        /// Builds the message JSON by plain concatenation, so a URL must hold no quote or
        /// backslash; the same URL fills both location and text.
        /// </summary>
        private static string Message(string url) => "{\"location\":\"" + url + "\",\"text\":\"" + url + "\"}";

        [Fact]
        public void BrowserInbox_TheHostsMessagesAtStartAndWhileWatchingLandInTheLandingZone()
        {
            string folder = Directory.CreateTempSubdirectory("velritro-inbox").FullName;
            string inbox = Path.Combine(folder, "Browser Links");
            // JsonSerializer.Serialize wraps the message in a quoted JSON string, so the frame
            // carries the whole message as one string value; the host must exit with code 0.
            Assert.Equal(0, HostProcessTests.RunHost(folder, HostProcessTests.Frame(JsonSerializer.Serialize(Message("https://start.example.com/")))).ExitCode);
            // Kept so the finally block can restore it, since opening the zone document below
            // replaces the static value.
            VelriTroDocument previous = DocumentMacrosLZ.LandingZone;
            // As the resource service opens it.
            VelriTroDocument landingZone = DocumentMacrosLZ.CheckDocument(Path.Combine(folder, "Landing Zone.linker"));
            using SemaphoreSlim added = new SemaphoreSlim(0);
            try
            {
                using (new BrowserLinksInbox(landingZone, inbox, () => added.Release()))
                {
                    // The first release comes from the message the host left in the inbox before
                    // watching began.
                    Assert.True(added.Wait(30000));
                    // A message arriving while the program runs, written as the host writes it.
                    using (StreamWriter file = new StreamWriter(Path.Combine(inbox, "638000000000000000.json"), false, Encoding.UTF8))
                    {
                        file.WriteLine(Message("https://later.example.com/"));
                        file.WriteLine();
                    }
                    // The second release comes from the file written while the inbox is watched.
                    Assert.True(added.Wait(30000));
                }

                foreach (string url in new[] { "https://start.example.com/", "https://later.example.com/" })
                {
                    LinkEdit link = landingZone.VelriTroStorage.LinkEditStorage.OpenLink(url);
                    Assert.NotNull(link);
                    // Each URL is filed in exactly one folder, the Landing Zone folder.
                    Assert.Equal(new[] { DocumentMacrosLZ.FOLDER_LANDING_ZONE }, landingZone.VelriTroStorage.LinkFolderStorage.FetchFolders(link.Page.ID).Select(f => f.Name));
                }
                // Handled message files are taken out of the inbox.
                Assert.Empty(Directory.GetFiles(inbox));
            }
            finally
            {
                DocumentMacrosLZ.LandingZone = previous;
                landingZone.Close();
            }
        }
    }
}
