/*
 * Unity PropertyAttribute with no data or behaviour of its own; it only marks fields.
 */
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
	public class EnumFlagsAttribute : PropertyAttribute
	{
		public EnumFlagsAttribute()
		{
		}
	}
}
