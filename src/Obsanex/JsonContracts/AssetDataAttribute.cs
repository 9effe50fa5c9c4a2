/*
 * Tags a property with an asset-type string, stored once by the constructor and read back through
 * AssetType.
 */
using System;

namespace Obsanex.JsonContracts
{
	[AttributeUsage(AttributeTargets.Property)]
	public class AssetDataAttribute : Attribute
	{
		protected string assetType;

		public AssetDataAttribute(string AssetType_in)
		{
			assetType = AssetType_in;
		}

		public string AssetType
		{
			get { return assetType; }
		}
	}
}
