/*
 * Three UIThing variants that differ in ShouldShow. The Overridable one adds a showMe flag to the
 * base test, while the Menu and Panel ones replace that test with "parent active and showMe".
 */
using UnityEngine;

using UnityEngine.UI;

public class OverridableUIThing : UIThing {

	public bool showMe;
	public override bool ShouldShow() {
		return showMe && base.ShouldShow();
	}
}

public class MenuUIThing : UIThing {

	public bool showMe;
	public override void Start() {
		base.Start();
		// This replaces any inspector value of showMe.
		showMe = true;
	}
	public override bool ShouldShow() {
		return transform.parent.gameObject.activeInHierarchy && showMe;
	}
	public override void onHidden() {
		base.onHidden();
		// Deactivating the parent also makes ShouldShow false until something reactivates it.
		transform.parent.gameObject.SetActive(false);
	}
}

public class PanelUIThing : UIThing {
	
	public bool showMe;

	public override void Start() {
		base.Start();
	}

	public override bool ShouldShow() {
		return transform.parent.gameObject.activeInHierarchy && showMe;
		
	}

	public override void onHidden() {
		base.onHidden();
	}

	public override void Update() {
		base.Update();
	}
}
