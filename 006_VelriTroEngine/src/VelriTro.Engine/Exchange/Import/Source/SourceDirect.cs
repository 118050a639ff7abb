/*
 * Ignores the monitor and adds, in one step, the links that
 * InteractiveExchange.GetClipboardExchange returns to the buffer target.
 */
namespace VelriTro.Engine.Exchange.Import.Source
{
	using WelmeLio.Core.Architecture.Interface;
	using VelriTro.Engine.Exchange.Import.Interfaces;

	public class SourceDirect : ISource
	{
		private readonly IBufferTarget _bufferTarget;

		public SourceDirect(IBufferTarget bufferTarget)
		{
			_bufferTarget = bufferTarget;
		}

		public void Process(IMonitor monitor)
		{
			_bufferTarget.Links.Add(InteractiveExchange.GetClipboardExchange());
		}
	}
}
