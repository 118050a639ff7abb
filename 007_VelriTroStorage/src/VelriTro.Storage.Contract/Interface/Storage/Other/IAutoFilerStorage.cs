/*
 * Declares storage for AutoFilerRef items listed by Guid, with a separate string value fetched and
 * updated per ID.
 */
using System;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using VelriTro.Storage.Contract.Model.Other;

namespace VelriTro.Storage.Contract.Interface.Storage.Other
{
    public interface IAutoFilerStorage : IListStorageNamed<Guid, AutoFilerRef>
    {
        string FetchData(Guid id);
        void UpdateData(Guid id, string strValue);
    }
}
