/*
 * Exposes a single read-only text message from a result object.
 */
namespace VelriTro.Engine.Interfaces;

public interface IMessageResult
{
    string Message { get; }
}
