/*
 * Checks that a document on disk keeps what the engine writes into it after it is closed and
 * opened again. Two things are checked: a link added by an asynchronous text import together with
 * its folder, and default settings copied in from a separate settings object. Each test makes its
 * document in a new temporary directory, closes it, reopens it from the same path and reads the
 * values back.
 */
using System.IO;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Constant;
using VelriTro.Storage.Contract.Model.Storage;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Settings;
using WelmeLio.Core.WEB.Interface;
using Xunit;

namespace VelriTro.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so this registration runs before
        /// every test.
        /// </summary>
        public EngineTests()
        {
            // As the program does at start.
            ZoneApplication.Current.Services.RegisterService<ITrafficMonitorService, TrafficMonitorService>(false);
        }

        [Fact]
        public void Document_LinkAddedByTheEngineIsThereWhenReopened()
        {
            // A new temporary subdirectory for each test keeps document files from different tests
            // and runs apart.
            string path = Path.Combine(Directory.CreateTempSubdirectory("velritro-engine").FullName, "test.linker");

            VelriTroDocument document = DocumentMacros.CreateDocument(path);
            // The import runs in the background and reports through a tracker, so Wait has to
            // finish before success or storage is checked.
            var tracker = document.AsyncUpdate.StartImportText("Reading", null, "https://example.com/article", TextDisposition.Text);
            tracker.Wait();
            // When the import fails, the tracker's error text becomes the assertion message.
            Assert.True(tracker.IsSucessful(), tracker.Error?.ToString());
            // The document is closed so that the link is read back by opening the file again from
            // its path.
            document.Close();

            VelriTroDocument reopened = DocumentMacros.OpenDocument(path);
            LinkEdit link = reopened.VelriTroStorage.LinkEditStorage.OpenLink("https://example.com/article");
            Assert.NotNull(link);
            // The link's page must sit in exactly one folder, named Reading, which is the name
            // passed to the import.
            Assert.Equal(new[] { "Reading" }, System.Linq.Enumerable.Select(reopened.VelriTroStorage.LinkFolderStorage.FetchFolders(link.Page.ID), f => f.Name));
            reopened.Close();
        }

        [Fact]
        public void Document_TakesTheUsersDefaultSettingsThatAreSet()
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory("velritro-engine").FullName, "test.linker");
            Setting defaults = new Setting();
            defaults.SetValue("LinkCheck/NewEnabled", false);
            // The lapse is stored as the string "30" but read back below with an int default and
            // compared to 30, so the typed read must convert it.
            defaults.SetValue("LinkCheck/BackgroundLapse", "30");

            VelriTroDocument document = DocumentMacros.CreateDocument(path);
            DocumentMacros.InitialiseDefaultSettings(document, defaults);
            document.Close();

            VelriTroDocument reopened = DocumentMacros.OpenDocument(path);
            Assert.False(reopened.GetSetting("LinkCheck/NewEnabled", true));
            Assert.Equal(30, reopened.GetSetting("LinkCheck/BackgroundLapse", 15));
            // ImageDownload and NewPeriod were never put into the defaults, so these reads must
            // return the fallbacks passed in, true and null.
            Assert.True(reopened.GetSetting("LinkCheck/ImageDownload", true));
            Assert.Null(reopened.GetSetting<string>("LinkCheck/NewPeriod", null));
            reopened.Close();
        }
    }
}
