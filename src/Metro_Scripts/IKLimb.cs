using UnityEngine;

// Two-bone inverse kinematics for the left arm: bends upper arm and forearm so that the hand reaches target (the
// gun's left hand grip), with the elbow pointing toward elbowTarget. The character calls Tick after the animation
// has posed the arm.
public class IKLimb : MonoBehaviour
{
	public Transform upperArm, forearm, hand;
	public Transform target, elbowTarget;
	public bool IsEnabled = false;
	
	[System.NonSerialized]
	public bool initialized = false;
	
	private float upperArmLength;
	private float forearmLength;
	
	void Start()
	{
		if (upperArm != null && forearm != null && hand != null)
		{
			upperArmLength = Vector3.Distance(upperArm.position, forearm.position);
			forearmLength = Vector3.Distance(forearm.position, hand.position);
			initialized = true;
		}
	}
	
	public void Tick()
	{
		if (!initialized || !IsEnabled)
			return;
		
		Vector3 shoulder = upperArm.position;
		Vector3 toTarget = target.position - shoulder;
		float reach = Mathf.Min(toTarget.magnitude, upperArmLength + forearmLength - 0.001f);
		
		//the angle between the shoulder-to-target line and the upper arm, by the law of cosines
		float cosShoulder = (upperArmLength * upperArmLength + reach * reach - forearmLength * forearmLength) / (2f * upperArmLength * reach);
		float shoulderAngle = Mathf.Acos(Mathf.Clamp(cosShoulder, -1f, 1f)) * Mathf.Rad2Deg;
		
		Vector3 towardTarget = toTarget.normalized;
		Vector3 towardElbow = elbowTarget.position - shoulder;
		Vector3 bendAxis = Vector3.Cross(towardTarget, towardElbow);
		if (bendAxis.sqrMagnitude < 0.000001f)
			bendAxis = Vector3.Cross(towardTarget, upperArm.up);
		
		Vector3 elbowPosition = shoulder + Quaternion.AngleAxis(shoulderAngle, bendAxis.normalized) * towardTarget * upperArmLength;
		
		upperArm.rotation = Quaternion.FromToRotation(forearm.position - shoulder, elbowPosition - shoulder) * upperArm.rotation;
		forearm.rotation = Quaternion.FromToRotation(hand.position - forearm.position, target.position - forearm.position) * forearm.rotation;
		hand.rotation = target.rotation;
	}
}
