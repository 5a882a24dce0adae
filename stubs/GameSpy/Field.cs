// Stand-in for Gamespy.Common.Field (GameSpy SDK): one named, typed value of a Sake record.
using System;

namespace Gamespy.Common
{
	public class Field
	{
		public Field(string name, FieldType type, string value)
		{
			Name = name;
			Type = type;
			ValueString = value ?? string.Empty;
		}

		public Field(string name, FieldType type, byte[] value)
		{
			Name = name;
			Type = type;
			BinaryValue = value ?? new byte[0];
			ValueString = Convert.ToBase64String(BinaryValue);
		}

		public string Name { get; private set; }
		public FieldType Type { get; private set; }
		public string ValueString { get; private set; }
		public byte[] BinaryValue { get; private set; }
	}
}
