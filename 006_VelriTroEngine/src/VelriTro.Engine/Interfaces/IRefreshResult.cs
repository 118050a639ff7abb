/*
 * Exposes a read-only DisplayElements value carried by a refresh result.
 */
using VelriTro.Engine.Constant;

namespace VelriTro.Engine.Interfaces;

public interface IRefreshResult
{
    DisplayElements Elements { get; }
}
