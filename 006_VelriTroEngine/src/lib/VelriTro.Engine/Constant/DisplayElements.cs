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
    Display = Folders | Tags | LinkList,
    Panel = All - (Folders | Tags | LinkList),
    Links = LinkList | LinkView | LinkTags | LinkNotes | LinkContent,
    All = uint.MaxValue >> (32 - 7)
  }
}
