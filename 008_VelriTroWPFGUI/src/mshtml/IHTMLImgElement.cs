/*
 * Embedded COM interop view of an MSHTML image element that exposes its src as a read-write BSTR
 * string, so code can read or change the image source.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
	{


	[ComImport, Guid("3050F240-98B5-11CF-BB82-00AA00BDCE0B"), TypeIdentifier]
	public interface IHTMLImgElement
		{
		[DispId(1003)]
		string src
			{
			[return: MarshalAs(UnmanagedType.BStr)] [DispId(1003)]	[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; 

			[param: MarshalAs(UnmanagedType.BStr)] [param: In]	[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [DispId(1003)] set; 
			}

		}
	}
