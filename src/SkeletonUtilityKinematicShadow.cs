using UnityEngine; using System.Collections; using System.Collections.Generic; 
/// <summary>
///  This script keeps track of its GameObject's state, creating a 'shadow' GameObject with Rigidbodies and Joints.
///  When this GameObject is moved, it will apply velocities to the Rigidbodies in the 'shadow'.
///  When asked, it will set its transform values to the ones in the 'shadow' while ensuring that the Child joints are still aligned to the Rigidbodies.
/// </summary>

public class SkeletonUtilityKinematicShadow : MonoBehaviour{
	public Transform parent;
	private Dictionary<Transform, Transform> shadowTable;
	private GameObject shadowRoot;
	public bool hideShadow = true;
	
	private void Start(){
		// The clone copies the whole hierarchy, including this component, so the shadow starts
		// with the same Rigidbodies, Joints, Colliders and bones. The copied component is removed
		// below so the shadow never builds a shadow of its own.
		shadowRoot = Instantiate(gameObject);
		if(hideShadow)
			shadowRoot.hideFlags = HideFlags.HideInHierarchy;
		
		if(parent == null)
			shadowRoot.transform.parent = transform.root;
		else
			shadowRoot.transform.parent = parent;
		
		shadowTable = new Dictionary<Transform, Transform>();
		Destroy(shadowRoot.GetComponent<SkeletonUtilityKinematicShadow>());
			
		shadowRoot.transform.position = transform.position;
		shadowRoot.transform.rotation = transform.rotation;
		// Measures the world length of one local X unit to get the lossy scale: with X scale 2,
		// scaleMag is 2.
		Vector3 scalePoint = transform.TransformPoint(Vector3.right);
		float scaleMag = Vector3.Distance(transform.position, scalePoint);
		
		// The shadow runs at unit scale, so each joint's connectedAnchor is multiplied by scaleMag
		// to keep the joint positions in world space.
		shadowRoot.transform.localScale = Vector3.one;
		
		Joint[] joints = shadowRoot.GetComponentsInChildren<Joint>();
		foreach(Joint j in joints)
			j.connectedAnchor *= scaleMag;
		
		// From here the real hierarchy loses all its physics components, and only the shadow is
		// simulated.
		Joint[] trueChildJoints = GetComponentsInChildren<Joint>();
		foreach(Joint j in trueChildJoints)
			Destroy(j);
		Rigidbody[] trueRigidbodies = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody r in trueRigidbodies)
			Destroy(r);
		
		Collider[] trueColliders = GetComponentsInChildren<Collider>();
		foreach(Collider c in trueColliders)
			Destroy(c);
		
		var shadowBones = shadowRoot.GetComponentsInChildren<SkeletonUtilityBone>();
		var trueBones = GetComponentsInChildren<SkeletonUtilityBone>();
		
		// Each real bone except the root is paired with the first shadow bone that has the same
		// boneName and a Rigidbody. If two real bones share a name, Add throws, because they map
		// to the same shadow key.
		foreach(SkeletonUtilityBone sourceBone in trueBones){
			if(sourceBone.gameObject == gameObject)
				continue;
			foreach(SkeletonUtilityBone shadowBone in shadowBones){
				if(shadowBone.GetComponent<Rigidbody>() == null)
					continue;
				
				if(shadowBone.boneName == sourceBone.boneName){
					shadowTable.Add(shadowBone.transform, sourceBone.transform);
					break;
				}
			}
		}
		
		// The shadow's bone components are needed only for the name matching above.
		foreach(SkeletonUtilityBone b in shadowBones)
			Destroy(b);
	}
	
	private void FixedUpdate(){
		// The shadow root must carry a Rigidbody, or GetComponent returns null here.
		shadowRoot.GetComponent<Rigidbody>().MovePosition(transform.position);
		shadowRoot.GetComponent<Rigidbody>().MoveRotation(transform.rotation);
		// Local values are copied, so each real bone takes the shadow pose relative to its own
		// parent.
		foreach(KeyValuePair<Transform, Transform> bonePair in shadowTable){
			bonePair.Value.localPosition = bonePair.Key.localPosition;
			bonePair.Value.localRotation = bonePair.Key.localRotation;
	    }
	}
}
