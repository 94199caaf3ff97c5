/*
 * Byte-packed sequential mirrors of the native LUID and LUID_AND_ATTRIBUTES layouts, for use
 * across interop calls.
 */
using System.Runtime.InteropServices;
using Org.Mentalis.Utilities;

namespace Org.Mentalis.Utilities
{
	

	[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct LUID {
		public int LowPart;
		public int HighPart;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct LUID_AND_ATTRIBUTES {
		public LUID pLuid;
		public int Attributes;
	}
}
