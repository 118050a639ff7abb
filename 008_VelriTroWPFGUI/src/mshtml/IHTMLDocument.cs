/*
 * An empty COM interface that is matched by its GUID through TypeIdentifier type equivalence.
 */
using System.Runtime.InteropServices;

namespace mshtml
{
	[ComImport, TypeIdentifier, Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
	public interface IHTMLDocument
	{
	}
}
