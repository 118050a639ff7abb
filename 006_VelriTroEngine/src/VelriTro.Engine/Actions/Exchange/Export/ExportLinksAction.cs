/*
 * Parameter and result types for exporting links. ExportParams gathers what an export needs: the
 * exchange handle, a secret manager, the chosen links, where they come from and go to, the output
 * format, whether the folder tree is included, and further options. ExportResult returns a
 * message, the produced output and the format used, through the IMessageResult contract.
 */
using System.Collections.Generic;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.WEB;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Interfaces;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Chrome.Contract.Model;
using VelriTro.Storage.Chrome.Persistence;
using VelriTro.Storage.Contract;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Storage.FireFox.Contract.Model;
using VelriTro.Storage.FireFox.Persistence;

namespace VelriTro.Engine.Actions.Exchange.Export
{
    /// <summary>
    /// Plain property bag with no defaults, so any input a caller does not set stays null or false.
    /// </summary>
    internal class ExportParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        public SecretManager SecretManager { get; set; }

        /// <summary>
        /// The links to export, kept as a list so the order the caller chose is kept.
        /// </summary>
        public List<LinkURL> SelectedLinks { get; set; }

        public ExportSource ExportSource { get; set; }
        public string SourcePath { get; set; }
        public string TargetPath { get; set; }
        public ExportFormat ExportFormat { get; set; }
        /// <summary>
        /// Defaults to false, so the folder tree is left out unless a caller asks for it.
        /// </summary>
        public bool IncludeFolderTree { get; set; }
        public ExportOptions ExportOptions { get; set; }
    }

    /// <summary>
    /// Carries the format alongside the output, so a reader of the result can interpret Output
    /// without going back to the parameters.
    /// </summary>
    public class ExportResult : IMessageResult
    {
        public string Message { get; set; }
        public string Output { get; set; }
        public ExportFormat ExportFormat { get; set; }
    }
}
