using UnityEngine;
using Spine;

namespace Spine.Unity {
	/// <summary>
	/// Allowed only on fields, at most once per field. Derived Spine attributes inherit these usage
	/// rules.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	abstract public class SpineAttributeBase : UnityEngine.PropertyAttribute {
		public string dataField = string.Empty;
		public string startsWith = string.Empty;
		public bool includeNone = true;
	}

	/// <summary>
	/// Spine Atlas Region Attribute. When applied to a string, the inspector will show a dropdown of the available atlas regions.
	/// <para>Set atlasAssetField and pass the name of an atlas asset field in your class to choose a specific atlas asset to load regions from.</para></summary>
	public class SpineAtlasRegion : UnityEngine.PropertyAttribute {
		/// <summary>
		/// Holds the name of a field in the same class, not an asset reference or path.
		/// </summary>
		public string atlasAssetField;

		public SpineAtlasRegion (string atlasAssetField = "") {
			this.atlasAssetField = atlasAssetField;
		}
	}
}
