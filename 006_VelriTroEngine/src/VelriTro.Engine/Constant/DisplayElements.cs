namespace VelriTro.Engine.Constant
{
  [System.Flags]
  public enum DisplayElements : uint
  {
    None = 0,
    Folders = 1,
    Tags = 2,
    LinkList = 4,
    LinkView = 8,
    LinkTags = 16,
    LinkNotes = 32,
    LinkContent = 64,
    AutoFilers = 128,
    LocationGroups = 256,
    ConstructLinks = 512,
    Messages = 1024,
    ActiveLink = 2048,
    LinkListChecklist = 4096,
    SelectionHeader = 8192,
    UsersChecklist = 16384,
    LookupTables = 32768,
    NONE = None,
    Folder = Folders,
    Tag = Tags,
    Note = LinkNotes,
    AutoFileSets = AutoFilers,
    Panels = Panel,
    // Everything shown of a link (after a link is edited)
    Link = Links,
    // The document's links (after an auto-filer changes)
    DocumentLinks = Links,
    // The centre link list's own element: a change in which links are listed
    Status = LinkList,
    Display = Folders | Tags | LinkList,
    /// <summary>
    /// 127 - 7 = 120, which is LinkView | LinkTags | LinkNotes | LinkContent.
    /// </summary>
    Panel = All - (Folders | Tags | LinkList),
    Links = LinkList | LinkView | LinkTags | LinkNotes | LinkContent,
    /// <summary>
    /// Keeps the 7 low bits, so All is 127, Folders through LinkContent. AutoFilers (128) and every
    /// higher flag lie outside All and Panel.
    /// </summary>
    All = uint.MaxValue >> (32 - 7)
  }
}
