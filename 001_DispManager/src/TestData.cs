/*
 * Holds a name and a type as two settable string properties.
 */
using System;

namespace DispManager
{
	class TestData
	{
		public string Name { get; set; }
		public string Type { get; set; }
	}
}
