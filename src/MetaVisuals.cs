/*
 * Caches Resources loads in static dictionaries keyed by path. Each sprite, sprite sheet, prefab
 * and SpritesHolder is loaded on the first request for its path, and later calls return the stored
 * object. The extension methods map fields of the meta types onto these loaders.
 */
using System.Collections.Generic;
using UnityEngine;


public static class MetaVisuals {

	static readonly Dictionary<string, Sprite[]> sheets = new Dictionary<string, Sprite[]>();
	static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	static readonly Dictionary<string, SpritesHolder> spriteHolders = new Dictionary<string, SpritesHolder>();

	/// <summary>
	/// A negative index means a single sprite stored at the path. Zero or above picks that element
	/// from the sheet loaded with LoadAll, and an index past the end gives null: index 3 on a
	/// two-sprite sheet returns null.
	/// </summary>
	public static Sprite Load(SpriteRef spriteRef) {
		if(!spriteRef.IsSet) {
			return null;
		}
		if(spriteRef.index < 0) {
			if(!sprites.TryGetValue(spriteRef.path, out Sprite single)) {
				single = Resources.Load<Sprite>(spriteRef.path);
				// A null result is cached too, so a missing path is not loaded again.
				sprites.Add(spriteRef.path, single);
			}
			return single;
		}
		if(!sheets.TryGetValue(spriteRef.path, out Sprite[] sheet)) {
			sheet = Resources.LoadAll<Sprite>(spriteRef.path);
			sheets.Add(spriteRef.path, sheet);
		}
		return spriteRef.index < sheet.Length ? sheet[spriteRef.index] : null;
	}
	public static GameObject Prefab(string path) {
		if(string.IsNullOrEmpty(path)) {
			return null;
		}
		if(!prefabs.TryGetValue(path, out GameObject prefab)) {
			// The `as` cast gives null for an asset that is not a GameObject, and that null is
			// cached as well.
			prefab = Resources.Load(path) as GameObject;
			prefabs.Add(path, prefab);
		}
		return prefab;
	}
	public static SpritesHolder Sprites(string sheetPath) {
		if(string.IsNullOrEmpty(sheetPath)) {
			// An empty path gets a fresh, uncached holder on every call.
			return new SpritesHolder();
		}
		if(!spriteHolders.TryGetValue(sheetPath, out SpritesHolder holder)) {
			holder = SpritesHolder.InitSprites(sheetPath);
			spriteHolders.Add(sheetPath, holder);
		}
		return holder;
	}

	public static Sprite TooltipIcon(this TooltipMeta meta) => Load(meta.tooltipIcon);

	public static Sprite EffectIcon(this EffectMeta meta) => Load(meta.effectIcon);
	public static GameObject AdjustmentParticle(this EffectMeta meta) => Prefab(meta.effectAdjustmentParticlePath);

	public static GameObject Model(this AbilityMeta meta) => Prefab(meta.modelPath);
	public static GameObject Particle(this AbilityMeta meta) => Prefab(meta.particlePath);
	public static GameObject ParticleDissipate(this AbilityMeta meta) => Prefab(meta.particleDissipatePath);

	public static SpritesHolder MaleSprites(this UnitMeta meta) => Sprites(meta.maleSpriteSheet);
	public static SpritesHolder FemaleSprites(this UnitMeta meta) => Sprites(meta.femaleSpriteSheet);
	public static GameObject MaleModel(this UnitMeta meta) => Prefab(meta.maleModelPath);
	public static GameObject FemaleModel(this UnitMeta meta) => Prefab(meta.femaleModelPath);
}
