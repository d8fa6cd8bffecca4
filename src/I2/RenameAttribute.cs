using UnityEngine;
using I2;

namespace I2
{
	public class RenameAttribute : PropertyAttribute
	{
		/// <summary>
		/// Renames the inspector variable without changing the real variable name.
		/// </summary>
		public readonly string Name;
		public readonly string Tooltip;
		public readonly int HorizSpace;
		
		/// <summary>
		/// hspace is stored as HorizSpace. The constructor without hspace passes 0.
		/// </summary>
		public RenameAttribute(int hspace, string name, string tooltip=null)
		{
			Name = name;
			Tooltip = tooltip;
			HorizSpace = hspace;
		}
		public RenameAttribute(string name, string tooltip=null) : this(0, name, tooltip)
		{
		}
	}
}
