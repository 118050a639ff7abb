/*
 * Embedded COM interop delegate for an MSHTML document click handler; it receives the event object
 * and returns a bool.
 */
namespace mshtml
	{
	[System.Runtime.InteropServices.TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_onclickEventHandler")]
	public delegate bool HTMLDocumentEvents2_onclickEventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
	}
