using System;

namespace VelriTro.Storage.Contract.Interface.Common
{
    /// <summary>A link identity (site and page IDs) that compares equal to any other with the same IDs.</summary>
    public interface ILinkIDEquate : ILinkID, IEquatable<ILinkIDEquate>
    {
    }
}
