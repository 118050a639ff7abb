/*
 * Declares a parameter type holding the update exchange and a result type that carries a message
 * and always requests a refresh of the Display elements.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;

namespace VelriTro.Engine.Actions.Update.NewDocument
{
	class NewDocumentVALMEMEXParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
	}
	public class NewDocumentVALMEMEXResult : IRefreshResult, IMessageResult, IRefreshResultCount
	{
		public string Message { get; set; }

		public DisplayElements Elements => DisplayElements.Display;
	}
}
