/*
 * Holds three fixed movement speeds, for the egg, for pushing an egg and for normal movement, read
 * through getters.
 */
using UnityEngine;

public class MoveSpeedData {
	
	private float _eggMoveSpeed = 50f;
	private float _pushEggMoveSpeed = 75f;
	private float _normalMoveSpeed = 75f;
	
	public float GetEggMoveSpeed () {
		return _eggMoveSpeed;
	}
	
	public float GetPushEggMoveSpeed () {
		return _pushEggMoveSpeed;
	}
	
	public float GetNormalMoveSpeed () {
		return _normalMoveSpeed;
	}
	
}
