/*
 * Embedded COM interop view of an MSHTML event object that exposes only srcElement, the element on
 * which the event fired.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
	[ComImport, Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B"), TypeIdentifier]
	public interface IHTMLEventObj
	{

		[DispId(1001)]
		IHTMLElement srcElement { [return: MarshalAs(UnmanagedType.Interface)] [DispId(1001), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
	}
}
