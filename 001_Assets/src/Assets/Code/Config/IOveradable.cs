using System;
using System.Collections.Generic;

public interface IOveradable
{
	IOveradable Clone();

	List<Type> GetDifferenceTypes();

	void ApplyOverride(Difference difference, DateTime overrideEnd);
}
