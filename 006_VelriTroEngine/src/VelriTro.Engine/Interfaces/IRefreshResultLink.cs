/*
 * Exposes a read-only DisplayElements value alongside an array of ILinkID entries.
 */
using VelriTro.Engine.Constant;
using VelriTro.Storage.Contract.Interface.Common;

namespace VelriTro.Engine.Interfaces;

public interface IRefreshResultLink
{
    DisplayElements Elements { get; }

    ILinkID[] LinkUrls { get; }
}
