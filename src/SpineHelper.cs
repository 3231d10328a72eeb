/*
 * Property attributes that mark fields as Spine slot, skin, animation, bone or atlas region names,
 * most carrying an optional name prefix and the name of a data field. SpineBone also offers static
 * lookups of a bone by name, either on a live skeleton renderer or in a skeleton data asset.
 */
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

/// <summary> Provides several custom Attributes that help with finding certain Spine fields. </summary>

#region Slot
public class SpineSlot : PropertyAttribute {
	public bool containsBoundingBoxes;
	public string startsWith = string.Empty;
	public string dataField = string.Empty;

	/// <summary>
	/// Every parameter is optional; omitted ones give an empty prefix, an empty data field and
	/// false for bounding boxes.
	/// </summary>
	public SpineSlot (string startsWith = "", string dataField = "", bool containsBoundingBoxes = false) {
		this.startsWith = startsWith;
		this.dataField = dataField;
		this.containsBoundingBoxes = containsBoundingBoxes;
	}
}
#endregion

#region Skin
public class SpineSkin : PropertyAttribute {
	public string startsWith = string.Empty;
	public string dataField = string.Empty;

	public SpineSkin (string startsWith = "", string dataField = "") {
		this.startsWith = startsWith;
		this.dataField = dataField;
	}
}
#endregion

#region Animation
public class SpineAnimation : PropertyAttribute {
	public string startsWith = string.Empty;
	public string dataField = string.Empty;

	public SpineAnimation (string startsWith = "", string dataField = "") {
		this.startsWith = startsWith;
		this.dataField = dataField;
	}
}
#endregion

#region Bone
public class SpineBone : PropertyAttribute {
	public string startsWith = string.Empty;
	public string dataField = string.Empty;

	public SpineBone (string startsWith = "", string dataField = "") {
		this.startsWith = startsWith;
		this.dataField = dataField;
	}

	public static Spine.Bone GetBone (string boneName, SkeletonRenderer renderer) {
		// Returns null when the renderer has no skeleton yet.
		if (renderer.skeleton == null) return null;
		return renderer.skeleton.FindBone(boneName);
	}

	public static Spine.BoneData GetBoneData (string boneName, SkeletonDataAsset skeletonDataAsset) {
		// Reads from the data asset, so no live skeleton instance is needed.
		var skeletonData = skeletonDataAsset.GetSkeletonData(true);
		return skeletonData.FindBone(boneName);
	}
}
#endregion

#region Atlas
public class SpineAtlasRegion : PropertyAttribute {
	public SpineAtlasRegion () {
	}
}
#endregion
