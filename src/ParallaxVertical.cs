/*
 * Moves up to eight layers vertically against this object's own vertical movement to give a
 * parallax effect. Each LateUpdate measures the y change since the previous frame and offsets each
 * assigned layer by minus that change times its speed; unassigned layers are skipped. Example: if
 * this object rises 10 units, a layer with speed 0.5 moves down 5.
 */
using UnityEngine;

public class ParallaxVertical : CachedObject {
	
	public GameObject _object1;
	public GameObject _object2;
	public GameObject _object3;
	public GameObject _object4;
	public GameObject _object5;
	public GameObject _object6;
	public GameObject _object7;
	public GameObject _object8;
	
	public float _speed1;
	public float _speed2;
	public float _speed3;
	public float _speed4;
	public float _speed5;
	public float _speed6;
	public float _speed7;
	public float _speed8;
	
	private float _prevLoc;
	private float _currLoc;
	private float _shift;
	
	// Use this for initialization
	void Start () {
		// Both readings start equal, so the first frame shifts nothing.
		_prevLoc = CachedTransform.position.y;
		_currLoc = CachedTransform.position.y;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// LateUpdate runs after every Update of the frame, so the measured change includes
		// movement applied during Update this frame.
		_currLoc = CachedTransform.position.y;
		_shift = _currLoc - _prevLoc;
		
		ShiftPosition(_object1, _speed1, _shift);
		ShiftPosition(_object2, _speed2, _shift);
		ShiftPosition(_object3, _speed3, _shift);
		ShiftPosition(_object4, _speed4, _shift);
		ShiftPosition(_object5, _speed5, _shift);
		ShiftPosition(_object6, _speed6, _shift);
		ShiftPosition(_object7, _speed7, _shift);
		ShiftPosition(_object8, _speed8, _shift);

		_prevLoc = _currLoc;
	}
	
	private void ShiftPosition(GameObject target, float targetSpeed, float shiftValue) {
		if (target == null) return;
		
		Vector3 shift = new Vector3(target.transform.position.x, 
									target.transform.position.y - shiftValue*targetSpeed, 
									target.transform.position.z);
		// MoveTowards needs a non-negative step, so the magnitude is used; a layer reaches its goal
		// each frame.
		if (shiftValue < 0) {
			shiftValue *= -1;
		}
		
		target.transform.position = Vector3.MoveTowards(target.transform.position, 
														shift, 
														shiftValue*targetSpeed);
		
	}
}
