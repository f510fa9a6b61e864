/*
 * Fades every child SpriteRenderer of the environment in or out together, using each renderer's
 * starting alpha as its fully visible target. Init must run first: it captures the renderers and
 * their alphas, then snaps them visible or hidden. Fade is a coroutine that steps the alphas each
 * frame over the stored fade time and finally activates or deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LevelMenuEnvironment : MonoBehaviour 
{
	/// <summary>
	/// Pairs a renderer with the alpha it had at Init, which is the ceiling a fade-in returns to.
	/// </summary>
	struct EnviroRenderer
    {
		public SpriteRenderer spriteRenderer;
		public float alpha;
	}

	List<EnviroRenderer> enviroRenderers = new List<EnviroRenderer> ();

	private float _fadeTime;
	public float enviroWheelRotation = 0f;

	public void Init(float fadeTime, bool visibleOnInit)
    {
		_fadeTime = fadeTime;

		enviroRenderers.Clear ();
		SpriteRenderer[] sprendererList = GetComponentsInChildren<SpriteRenderer> ();
		foreach (SpriteRenderer sprenderer in sprendererList) {
			var enviroRenderer = new EnviroRenderer ();
			enviroRenderer.spriteRenderer = sprenderer;
			enviroRenderer.alpha = sprenderer.color.a;
			enviroRenderers.Add (enviroRenderer);
		}

		InstantFade (visibleOnInit);
	}

	public IEnumerator Fade (bool fadeIn,bool instant)
    {
		var fadeSign = fadeIn ? 1f : -1f;
        float timer = 0f;

		// The object is activated first so that a fade-in can run on an object that was inactive.
		gameObject.SetActive (true);
		if (instant) {
			InstantFade (fadeIn);
		}
        while (!instant && timer < _fadeTime)
        {
			foreach (EnviroRenderer enviroRenderer in enviroRenderers) {
				SpriteRenderer sprenderer = enviroRenderer.spriteRenderer;
				Color currentColor = sprenderer.color;
				// Each frame moves alpha by the full target times deltaTime over fadeTime, clamped
				// to the range 0 to target. For example, target 0.8, fadeTime 2 and deltaTime 0.02
				// give a step of 0.008.
				var newAlpha = Mathf.Clamp (currentColor.a + fadeSign*enviroRenderer.alpha / _fadeTime * Time.deltaTime, 0, enviroRenderer.alpha);
				var newColor = new Color (currentColor.r, currentColor.g, currentColor.b, newAlpha);
				sprenderer.color = newColor;
			}
			timer += Time.deltaTime;

			yield return null;
		}
		// The object ends inactive after a fade-out and active after a fade-in.
		gameObject.SetActive (fadeIn);
	}

	void InstantFade (bool fadeIn)
    {
		foreach (EnviroRenderer enviroRenderer in enviroRenderers) {
			SpriteRenderer sprenderer = enviroRenderer.spriteRenderer;
			Color currentColor = sprenderer.color;
			var newAlpha =fadeIn? enviroRenderer.alpha : 0f;
			var newColor = new Color (currentColor.r, currentColor.g, currentColor.b, newAlpha);
			sprenderer.color = newColor;
		}
	}
}
