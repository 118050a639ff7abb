using System.IO;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Constant;
using VelriTro.Storage.Contract.Model.Storage;
using Xunit;

namespace VelriTro.Tests
{
    public class EngineTests
    {
        [Fact]
        public void Document_LinkAddedByTheEngineIsThereWhenReopened()
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory("velritro-engine").FullName, "test.linker");

            VelriTroDocument document = DocumentMacros.CreateDocument(path);
            var tracker = document.AsyncUpdate.StartImportText("Reading", null, "https://example.com/article", TextDisposition.Text);
            tracker.Wait();
            Assert.True(tracker.IsSucessful(), tracker.Error?.ToString());
            document.Close();

            VelriTroDocument reopened = DocumentMacros.OpenDocument(path);
            LinkEdit link = reopened.VelriTroStorage.LinkEditStorage.OpenLink("https://example.com/article");
            Assert.NotNull(link);
            reopened.Close();
        }
    }
}
