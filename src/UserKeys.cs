using System;
using UnityEngine;

[Serializable]
public class UserKeys
{
	public KeyCode forwardKey = KeyCode.W;
	public KeyCode backKey = KeyCode.S;
	public KeyCode leftKey = KeyCode.A;
	public KeyCode rightKey = KeyCode.D;
	public KeyCode healKey = KeyCode.Q;
	public KeyCode manaHealKey = KeyCode.C;
	public KeyCode inventoryKey = KeyCode.I;
	public KeyCode playerStatsKey = KeyCode.P;
	public KeyCode useKey = KeyCode.E;
	public KeyCode spaceKey = KeyCode.Space;

	/// <summary>
	/// Repeats the field initializers so a reset gives the same keys as a new object.
	/// </summary>
	public void SetDefaults()
	{
		forwardKey = KeyCode.W;
		backKey = KeyCode.S;
		leftKey = KeyCode.A;
		rightKey = KeyCode.D;
		healKey = KeyCode.Q;
		manaHealKey = KeyCode.C;
		inventoryKey = KeyCode.I;
		playerStatsKey = KeyCode.P;
		useKey = KeyCode.E;
		spaceKey = KeyCode.Space;
	}

	/// <summary>
	/// Gives -1, 0 or 1: back or left is -1, forward or right is 1, both opposite keys held
	/// together give 0, and any axis name other than Horizontal or Vertical gives 0.
	/// </summary>
	public float GetAxisRaw(string axis)
	{
		if (axis == "Horizontal")
		{
			if (Input.GetKey(leftKey) && Input.GetKey(rightKey))
				return 0;
			if (Input.GetKey(leftKey))
				return -1;
			if (Input.GetKey(rightKey))
				return 1;
			return 0;
		}
		if (axis == "Vertical")
		{
			if (Input.GetKey(forwardKey) && Input.GetKey(backKey))
				return 0;
			if (Input.GetKey(backKey))
				return -1;
			if (Input.GetKey(forwardKey))
				return 1;
			return 0;
		}
		return 0;
	}
}
