/*
 * Snapshots chosen parts of a GameObject's state (parent, local position, rotation and scale,
 * layer, active flag) when constructed, and writes them back onto any GameObject with Restore. The
 * Enables mask passed to the constructor decides which parts are both captured and restored; by
 * default only the three local transform values are. Reading a property for a part that was not
 * captured logs an error but still returns that field's default value. The constructor and Restore
 * both log the cached values.
 */
using UnityEngine;
using System;


public class TransformCache {
	/// <summary>
	/// Members combine as bits; ALL sets every bit below the sign bit, so HasFlag succeeds for each
	/// member.
	/// </summary>
	[Flags]
	public enum Enables {
		None				= 0x00000000,
		Parent				= 0x00000001,
		LocalPosition		= 0x00000002,
		LocalRotation		= 0x00000004,
		LocalScale			= 0x00000008,
		Layer				= 0x00000010,
		ActiveSelf			= 0x00000020,

		LocalTransforms		= LocalPosition | LocalRotation | LocalScale,

		ALL					= 0x7FFFFFFF,
	}

	private Enables			m_Enables;
	private Transform		sourceParent;
	private Vector3			sourceLocalPosition;
	private Quaternion		sourceLocalRotation;
	private Vector3			sourceLocalScale;
	private int				sourceLayer;
	private bool			sourceActiveSelf;

	public Transform Parent {
		get {
			CheckError(Enables.Parent);
			return sourceParent;
		}
	}
	public Vector3 LocalPosition {
		get {
			CheckError(Enables.LocalPosition);
			return sourceLocalPosition;
		}
	}
	public Quaternion LocalRotation {
		get {
			CheckError(Enables.LocalRotation);
			return sourceLocalRotation;
		}
	}
	public Vector3 LocalScale {
		get {
			CheckError(Enables.LocalScale);
			return sourceLocalScale;
		}
	}
	public int Layer {
		get {
			CheckError(Enables.Layer);
			return sourceLayer;
		}
	}
	public bool ActiveSelf {
		get {
			CheckError(Enables.ActiveSelf);
			return sourceActiveSelf;
		}
	}


	/// <summary>
	/// source must not be null; values are read once here, so later changes to source are not
	/// reflected.
	/// </summary>
	public TransformCache(GameObject source, Enables enables = Enables.LocalTransforms) {
		m_Enables				= enables;

		if(HasFlag(Enables.Parent)) {
			sourceParent		= source.transform.parent;
		}
		if(HasFlag(Enables.LocalPosition)) {
			sourceLocalPosition	= source.transform.localPosition;
		}
		if(HasFlag(Enables.LocalRotation)) {
			sourceLocalRotation	= source.transform.localRotation;
		}
		if(HasFlag(Enables.LocalScale)) {
			sourceLocalScale	= source.transform.localScale;
		}
		if(HasFlag(Enables.Layer)) {
			sourceLayer			= source.gameObject.layer;
		}
		if(HasFlag(Enables.ActiveSelf)) {
			sourceActiveSelf	= source.activeSelf;
		}

		Debug.Log(
			"[TransformCache] cnst\n" +
			(!HasFlag(Enables.Parent)			? string.Empty : "sourceParent : " + sourceParent + "\n") +
			(!HasFlag(Enables.LocalPosition)	? string.Empty : "sourceLocalPosition : " + sourceLocalPosition + "\n") +
			(!HasFlag(Enables.LocalRotation)	? string.Empty : "sourceLocalRotation : " + sourceLocalRotation + "\n") +
			(!HasFlag(Enables.LocalScale)		? string.Empty : "sourceLocalScale : " + sourceLocalScale + "\n") +
			(!HasFlag(Enables.Layer)			? string.Empty : "sourceLayer : " + sourceLayer + "\n") +
			(!HasFlag(Enables.ActiveSelf)		? string.Empty : "sourceActiveSelf : " + sourceActiveSelf + "\n")
		);
	}

	/// <summary>
	/// The parent is set before the local values, so position, rotation and scale end up relative
	/// to the restored parent; target need not be the object the cache was built from.
	/// </summary>
	public void Restore(GameObject target) {

		if(HasFlag(Enables.Parent)) {
			target.transform.parent				= sourceParent;
		}
		if(HasFlag(Enables.LocalPosition)) {
			target.transform.localPosition		= sourceLocalPosition;
		}
		if(HasFlag(Enables.LocalRotation)) {
			target.transform.localRotation		= sourceLocalRotation;
		}
		if(HasFlag(Enables.LocalScale)) {
			target.transform.localScale			= sourceLocalScale;
		}
		if(HasFlag(Enables.Layer)) {
			target.gameObject.layer				= sourceLayer;
		}
		if(HasFlag(Enables.ActiveSelf)) {
			// The active state is applied last, after all other values.
			target.gameObject.SetActive(sourceActiveSelf);
		}

		Debug.Log(
			"[TransformCache] Restore\n" +
			(!HasFlag(Enables.Parent)			? string.Empty : "sourceParent : " + sourceParent + "\n") +
			(!HasFlag(Enables.LocalPosition)	? string.Empty : "sourceLocalPosition : " + sourceLocalPosition + "\n") +
			(!HasFlag(Enables.LocalRotation)	? string.Empty : "sourceLocalRotation : " + sourceLocalRotation + "\n") +
			(!HasFlag(Enables.LocalScale)		? string.Empty : "sourceLocalScale : " + sourceLocalScale + "\n") +
			(!HasFlag(Enables.Layer)			? string.Empty : "sourceLayer : " + sourceLayer + "\n") +
			(!HasFlag(Enables.ActiveSelf)		? string.Empty : "sourceActiveSelf : " + sourceActiveSelf + "\n")
		);
	}

	/// <summary>
	/// True only when every bit of target is set; with the default mask 0x0E, LocalPosition (0x02)
	/// passes, Parent (0x01) fails and LocalTransforms (0x0E) passes.
	/// </summary>
	private bool HasFlag(Enables target) {
		return ((m_Enables & target) == target);
	}
	/// <summary>
	/// Only logs; the caller still receives the uncached field value.
	/// </summary>
	private void CheckError(Enables target) {
		if(!HasFlag(target)) {
			Debug.LogError(target + " is not cached.");
		}
	}
}
