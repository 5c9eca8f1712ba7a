/*
 * Mirrors the Win32 POINT and MINMAXINFO structures for native interop; sequential layout keeps
 * field order identical to the native definitions.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using SolbeVan.Fenvitia.Attributo;
using TMPro;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer {
	/// <summary>
	/// https://docs.microsoft.com/en-us/windows/win32/api/windef/ns-windef-point
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct POINT {
		public int x;
		public int y;
	};

	/// <summary>
	/// https://docs.microsoft.com/en-us/windows/win32/api/winuser/ns-winuser-minmaxinfo
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MINMAXINFO {
#pragma warning disable IDE1006
		/// <summary>
		/// Five POINTs of two 32-bit ints each make this struct 40 bytes, matching the native
		/// layout, so field order must not change.
		/// </summary>
		public POINT ptReserved;
		public POINT ptMaxSize;
		public POINT ptMaxPosition;
		public POINT ptMinTrackSize;
		public POINT ptMaxTrackSize;
#pragma warning restore IDE1006
	} 
}
