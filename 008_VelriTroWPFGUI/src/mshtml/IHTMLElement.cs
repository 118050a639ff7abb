/*
 * Embedded COM interop view of an MSHTML element, giving its tag name, its parent element and its
 * outer markup and text; strings cross as BSTRs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml {
	[ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), TypeIdentifier]
	public interface IHTMLElement {
		[DispId(-2147417108)]
		string tagName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-2147417108)] [return: MarshalAs(UnmanagedType.BStr)] get; }

		/// <summary>
		/// Returns another IHTMLElement, so callers can walk up the element tree one parent at a
		/// time.
		/// </summary>
		[DispId(-2147418104)]
		IHTMLElement parentElement { [return: MarshalAs(UnmanagedType.Interface)] [DispId(-2147418104), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

		/// <summary>
		/// Readable and writable; setting it replaces the markup of the element itself, not only
		/// its contents.
		/// </summary>
		[DispId(-2147417084)]
		string outerHTML { [DispId(-2147417084), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: MarshalAs(UnmanagedType.BStr)] [param: In] [DispId(-2147417084)] set; }

		/// <summary>
		/// Setting it replaces the whole element with plain text.
		/// </summary>
		[DispId(-2147417083)]
		string outerText { [param: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-2147417083)] [param: In] set; [return: MarshalAs(UnmanagedType.BStr)] [DispId(-2147417083), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
	}
}
