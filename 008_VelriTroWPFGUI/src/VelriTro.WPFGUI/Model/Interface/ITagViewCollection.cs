/*
 * Collection contract for TagView items: Add returns an Int32, and Find and IndexOf take a
 * predicate on Tag.
 */
using System;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;


namespace VelriTro.WPFGUI.Model.Interface
{
    public interface ITagViewCollection
    {
        Int32 Add(TagView itemRet);

        TagView Find(Func<Tag, bool> func);

        Int32 IndexOf(Func<Tag, bool> func);
    }
}
