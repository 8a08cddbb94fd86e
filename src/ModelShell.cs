using System.Collections.Generic;

using UnityEngine;


// Mirrors the visibility of a source renderer and destroys the materials it owns with itself.
public class ModelShell : MonoBehaviour {

	public Renderer source;
	// Materials this shell destroys when it is destroyed.
	public List<Material> owned;
	private Renderer own;

	private void Awake() {
		own = GetComponent<Renderer>();
	}

	// Shown/hidden with the source.
	private void LateUpdate() {
		// Without either renderer, the shell's visibility is left as it is.
		if(source != null && own != null) {
			own.enabled = source.enabled;
		}
	}

	private void OnDestroy() {
		if(owned == null) {
			return;
		}
		// Only listed materials are destroyed. Shared ones not listed are left alone.
		foreach(Material material in owned) {
			if(material != null) {
				Destroy(material);
			}
		}
	}
}
