/*
 * Gives an edit exchange its configuration and container and creates the reader, row source and
 * row target for it.
 */
namespace VelriTro.Engine.ExchangeEdit.Interface
{
  public interface IAdapter
  {
    IConfiguration Configuration { get; }
    IContainer Container { get; }
    IReaderText CreateReader(bool detectEncoding);
    ISource CreateSource();
    ITarget CreateTarget();
  }
}
