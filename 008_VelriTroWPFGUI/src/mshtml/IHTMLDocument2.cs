/*
 * Embedded COM interop view of an MSHTML document, limited to its body, its current selection and
 * command execution; the runtime supplies every member through COM.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{

	[ComImport, TypeIdentifier, Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
	public interface IHTMLDocument2 : IHTMLDocument
	{

		[DispId(1004)]
		IHTMLElement body { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1004)] [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(1017)]
		IHTMLSelectionObject selection { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1017)] [return: MarshalAs(UnmanagedType.Interface)] get; }

		/// <summary>
		/// Runs a named editing command; showUI defaults to false, and the optional value is
		/// marshalled as a VARIANT.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1065)]
		bool execCommand([In, MarshalAs(UnmanagedType.BStr)] string cmdID, [In, Optional, DefaultParameterValue(false)] bool showUI, [In, MarshalAs(UnmanagedType.Struct)] [Optional] object value);

	}
}
