// Stand-in for the ACT! SDK's field size attribute, which can't be had here: the most characters
// that a string column holds.
using System;

namespace Act.Framework.MutableEntities
{
	public class StringSizeAttribute : Attribute
	{
		private ushort m_Size;

		public StringSizeAttribute(ushort size)
		{
			m_Size = size;
		}

		public ushort Size
		{
			get { return m_Size; }
		}
	}
}
