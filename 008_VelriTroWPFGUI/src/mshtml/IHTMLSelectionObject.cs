/*
 * Embedded COM interop view of an MSHTML selection; createRange returns an untyped IDispatch
 * object that callers must cast.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml {
	[ComImport, Guid("3050F25A-98B5-11CF-BB82-00AA00BDCE0B"), TypeIdentifier]
	public interface IHTMLSelectionObject {
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1001)] [return: MarshalAs(UnmanagedType.IDispatch)]
		object createRange();
	}
}
