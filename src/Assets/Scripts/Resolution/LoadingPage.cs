/*
 * Keeps one loading-screen renderer alive across scene loads and swaps its texture between an
 * introduction image and a loading image chosen by screen width. ChangeImage sets a custom texture
 * and marks the page not ready. CheckImage then starts LoadingTexture, which loads the HD or LD
 * loading image, unloads unused assets and marks the page ready again. Show and Hide toggle the
 * renderer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadingPage : MonoBehaviour {
	
	private static LoadingPage instance;
	public static LoadingPage Instance {
		get {
			return instance;
		}
	}
	
	public Renderer LoadingRenderer;
	
	private bool isIntroduction;
	
	public bool IsReady {
		get {
			return ! isIntroduction;
		}
	}
	
	public void ChangeImage(Texture2D newTexture) {
		LoadingRenderer.material.mainTexture = newTexture;
		isIntroduction = true;
	}
	
	void Awake() {
		// The newest page wins: the object of any earlier instance is destroyed.
		if(instance != null) {
			Destroy(instance.gameObject);
		}
		if (LoadingRenderer == null) {
			LoadingRenderer = this.GetComponentInChildren<Renderer> ();
		}

		if (LoadingRenderer == null) {
			Debug.LogError ("LoadingRenderer : No renderer set or found");
		}
		
		isIntroduction = false;
		instance = this;
		
		DontDestroyOnLoad(this.gameObject);
	}
	
	IEnumerator Start() {
		// Waits one frame; only screens at least 500 pixels wide swap to the HD image here, and
		// narrower ones keep the material's texture.
		yield return null;
		if (Screen.width >= 500) {
			string resourcesPath = "Menu/HD/";
			LoadingRenderer.material.mainTexture = Resources.Load (resourcesPath+"loading") as Texture2D;
		}
		yield return Resources.UnloadUnusedAssets();
	}
	
	public IEnumerator LoadingTexture() {
		yield return null;
		string resourcesPath;
		if (Screen.width >= 500) {
			resourcesPath = "Menu/HD/";
		}
		else {
			resourcesPath = "Menu/LD/";
		}
		LoadingRenderer.material.mainTexture = Resources.Load (resourcesPath+"loading") as Texture2D;
		yield return Resources.UnloadUnusedAssets();
		// Readiness returns only after unloading finishes.
		isIntroduction = false;
	}
	
	public void Show() {
		// Moves the page to the scene root so it no longer follows a parent's transform.
		transform.parent = null;
		LoadingRenderer.enabled = true;
	}
	
	public void CheckImage() {
		if (isIntroduction) {
			StartCoroutine (LoadingTexture());
		}
	}
	
	public void Hide() {
		LoadingRenderer.enabled = false;
	}
	
	void Update () {

	}
	
}
