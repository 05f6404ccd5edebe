/*
 * Holds table records, each pairing an index with a loc id enum type, a property type and file
 * ids.
 */
using System;

public static class LocTransformInterface
{
	public class Table
	{
		public int index;
		public Type locidEnumType;
		public Type propertyType;
		public int[] fileIdList;

		/// <summary>
		/// With no file ids passed, the params array is empty.
		/// </summary>
		public Table(int inIndex, Type inLocIdEnumType, Type inPropertyType, params int[] inFileIdList)
		{
			index = inIndex;
			locidEnumType = inLocIdEnumType;
			propertyType = inPropertyType;
			fileIdList = inFileIdList;
		}
	}

};
