/*
 * Embedded COM interop view of an MSHTML text range: htmlText is the range's markup and can only
 * be read, while text can be read or written as plain text.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
	{
	[ComImport, TypeIdentifier, Guid("3050F220-98B5-11CF-BB82-00AA00BDCE0B")]
	public interface IHTMLTxtRange
		{
		[DispId(1003)]
		string htmlText { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1003)] [return: MarshalAs(UnmanagedType.BStr)] get; }

		[DispId(1004)]
		string text { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1004)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1004)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }
		}
	}
