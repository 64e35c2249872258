/*
 * Copies the TweenAlpha on this object onto each active UISprite, UILabel and UITexture at or
 * below it, so every widget fades by itself. Awake builds these copies and keeps them in _list,
 * and SetEnabled and Reset then act on all of them together. Labels also get
 * InheritAlphaToLabelEffect, so their effect colour follows the same fade.
 */
using UnityEngine;
using System.Collections.Generic;

// UITweenAlphaよりも、綺麗にTweenする。
// UITweenAlphaでは、親に対して効果が発動してた時代の仕事・・・。
public class InheritTweenAlpha : MonoBehaviour {
	private List<TweenAlpha> _list;
	
	void Awake() {
		_list = new List<TweenAlpha> ();

		// Copy reads every field from this component, so this object needs a TweenAlpha whenever
		// at least one widget is found.
		TweenAlpha tween = GetComponent<TweenAlpha> ();
		// Without a true argument, inactive widgets are skipped and get no copy.
		UISprite[] sprites = GetComponentsInChildren<UISprite> ();
		foreach (UISprite sprite in sprites) {
			TweenAlpha tw = sprite.cachedGameObject.AddComponent<TweenAlpha> ();
			Copy (tween, tw);
			_list.Add (tw);
		}

		UILabel[] labels = GetComponentsInChildren<UILabel> ();
		foreach (UILabel label in labels) {
			TweenAlpha tw = label.cachedGameObject.AddComponent<TweenAlpha> ();
			Copy (tween, tw);
			_list.Add (tw);
			
			// WWWのURLFontが機能してないからここでつける
			InheritAlphaToLabelEffect effect = label.cachedGameObject.AddComponent<InheritAlphaToLabelEffect>();
		}

		UITexture[] textures = GetComponentsInChildren<UITexture> ();
		foreach (UITexture texture in textures) {
			TweenAlpha tw = texture.cachedGameObject.AddComponent<TweenAlpha> ();
			Copy (tween, tw);
			_list.Add (tw);
		}
	}

	void Update () {}
	
	/// <summary>
	/// Only the copies in _list change; the TweenAlpha on this object is not in the list.
	/// </summary>
	public void SetEnabled(bool enabled) {
		for( int i = 0 ; i < _list.Count ; i++ ) {
			_list[i].enabled = enabled;
		}
	}
	
	public void Reset() {
		for( int i = 0 ; i < _list.Count ; i++ ) {
			_list[i].Reset();
		}
	}
	
	/// <summary>
	/// Only the fields listed here are copied; anything else on the new tween keeps its default
	/// value.
	/// </summary>
	private void Copy(TweenAlpha from, TweenAlpha to) {
		to.method = from.method;
		to.style = from.style;
		to.animationCurve = from.animationCurve;
		to.ignoreTimeScale = from.ignoreTimeScale;
		to.delay = from.delay;
		to.duration = from.duration;
		to.steeperCurves = from.steeperCurves;
		to.tweenGroup = from.tweenGroup;
		to.from = from.from;
		to.to = from.to;
	}
}
