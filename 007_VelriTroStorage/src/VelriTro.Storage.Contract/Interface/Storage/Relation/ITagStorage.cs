/*
 * Extends named, Guid-keyed list storage of Tag with a duplicate-name query and a bulk
 * modification update.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Storage.Contract.Interface.Storage.Relation
{
    public interface ITagStorage : IListStorageNamed<Guid, Tag>
	{
		Dictionary<string, List<Tag>> FetchDuplicateName();
		void UpdateTagsModified(IEnumerable<Tag> enumTags);
	}
}
