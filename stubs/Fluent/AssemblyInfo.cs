// Replacement of the Fluent ribbon controls (not served): written from the project's callers.
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]
