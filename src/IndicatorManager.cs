/*
 * Animates an indicator sprite tied to a battle unit, or to the parent unit of an ability object.
 * Each frame Update checks whether that unit's entityId heads BattleManager's unitTurnOrder. If it
 * does, ActivateIndicator eases the tilt, alpha and height toward raised targets and keeps
 * spinning y and z. Otherwise ResetIndicator eases everything back to the values captured in
 * Start. Both methods write the same x, y, z, alpha and height fields, so a switch resumes from
 * wherever the other method left off.
 */
using System.Collections.Generic;
using UnityEngine;

public class IndicatorManager : UIThing {

	public GameObject battleUnit;
	public GameObject battleObject;
	BattleUnitManager bum;
	AbilityObjectManager aom;
	SpriteRenderer sr;
	bool xUp;
	int minXRotation = 75;
	int maxXRotation = 115;
	float x, y, z;
	public float xRotateSpeed = 1.0f;
	public float zRotateSpeed = 1.0f;
	public float yRotateSpeed = 1.0f;

	/// <summary>
	/// These starting values are replaced by the transform's own angles in Start.
	/// </summary>
	float originalXRotation = 90;
	float originalYRotation, originalZRotation = 20;

	float height, originalHeight, activatedHeight;
	public float heightIncrease = 0.1f;
	public float smoothHeight = 0.001f;
	public float smoothRot = 0.01f;
	
	float alpha;
	float originalAlpha, activatedAlpha;
	public float alphaIncrease = 3;
	public float smoothAlpha = 0.1f;
	
	// Start is called before the first frame update
	public override void Start() {

		base.Start();
		if(battleUnit != null) {
			bum = battleUnit.GetComponent<BattleUnitManager>();
		}
		if(battleObject != null) {
			aom = battleObject.GetComponent<AbilityObjectManager>();
		}
		sr = GetComponent<SpriteRenderer>();

		alpha = originalAlpha = sr.color.a;
		// For example, a starting alpha of 0.2 with alphaIncrease 3 gives 0.6.
		activatedAlpha = alpha * alphaIncrease;
		// Colour alpha runs from 0 to 1, so the activated alpha is capped at full opacity.
		if(activatedAlpha > 1) {
			activatedAlpha = 1;
		}

		x = originalXRotation = transform.eulerAngles.x;
		y = originalYRotation = transform.eulerAngles.y;
		z = originalZRotation = transform.eulerAngles.z;
		height = originalHeight = transform.localPosition.y;
		// The raised height is relative to the starting local y, not an absolute position.
		activatedHeight = height + heightIncrease;

	}

    // Update is called once per frame
    public override void Update()
	{
		base.Update();
		bool isCurrentTurn = false;

		List<int> order = BattleManager._instance.battleData.unitTurnOrder;
		BattleUnitSerializable unit = null;
		if(bum != null) {
			unit = bum.battleUnit;
		} else if(aom != null) {
			// An ability object's indicator follows the turn of its parent unit.
			unit = ((AbilityObjectSerializable)aom.battleEntity).parent;
		}
		if(unit != null) {
			// An empty turn order leaves no unit current, so every indicator resets.
			if(order.Count > 0) {
				if(unit.entityId == order[0]) {
					isCurrentTurn = true;
				}
			}
		}
			
		//Activated Indicator
		if(isCurrentTurn) {
			ActivateIndicator();
		} else {
			ResetIndicator();
		}
    }

	private void ActivateIndicator() {
		//Activate
		x = Mathf.Lerp(x, maxXRotation, smoothRot);
		alpha = Mathf.Lerp(alpha, activatedAlpha, smoothAlpha);

		// Spin advances by the set amount each frame, not per second, then passes through
		// RotationUtility.ClampAngle.
		z += zRotateSpeed;
		z = RotationUtility.ClampAngle(z);

		y += yRotateSpeed;
		y = RotationUtility.ClampAngle(y);

		height = Mathf.Lerp(height, activatedHeight, smoothHeight);

		Quaternion rotation = Quaternion.Euler(x, y, z);
		sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);
		transform.rotation = rotation;
		transform.localPosition = new Vector3(transform.localPosition.x, height, transform.localPosition.z);
	}

	private void ResetIndicator() {
		//Reset to normal
		alpha = Mathf.Lerp(alpha, originalAlpha, smoothAlpha);

		// LerpAngle takes the shorter way around, so a y that has spun far unwinds in the nearer
		// direction.
		x = Mathf.LerpAngle(x, originalXRotation, smoothRot);
		z = Mathf.LerpAngle(z, originalZRotation, smoothRot);
		y = Mathf.LerpAngle(y, originalYRotation, smoothRot);

		Quaternion rotation = Quaternion.Euler(x, y, z);


		height = Mathf.Lerp(height, originalHeight, smoothHeight);

		sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);
		transform.rotation = rotation;
		transform.localPosition = new Vector3(transform.localPosition.x, height, transform.localPosition.z);
	}
}
