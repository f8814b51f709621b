/*
 * Plays the end-of-game sequence. It builds three text labels, a picture and a white overlay from
 * prefabs, loads the picture's texture from Resources, and waits and plays the "finish" animation.
 * It then steps through credit screens, each one revealed and hidden by fading the overlay's
 * alpha. Update is a state machine that polls flags set by two coroutines: Initialize must finish
 * before LoadConclusionHD starts, and that load must finish before the loading page is hidden.
 * After the last screen it waits for the music to stop and loads scene 0. Any touch release or
 * left-click skips straight to scene 0 at any state.
 */
using System;
using System.Collections;
using UnityEngine;

public class ConclusionManager : MonoBehaviour
{
    private enum State
    {
        Initialization,
        TextureLoading,
        WaitingToStart,
        TextDisplaying
    }

    public Transform labelPrefab;

    private TextMesh label1;

    private TextMesh label2;

    private TextMesh label3;

    public Transform conclusionPrefab;

    private Renderer conclusionRenderer;

    public Transform whiteScreenPrefab;

    private Renderer whiteScreen;

    /// <summary>
    /// Seconds counted in WaitingToStart before the "finish" animation is played.
    /// </summary>
    public float waitingTime = 3f;

    /// <summary>
    /// Number of credit screens shown. With the default of 36, screen indices 0 through 35 are
    /// passed to SetTextID.
    /// </summary>
    public int screenCount = 36;

    /// <summary>
    /// Seconds for the overlay to go from opaque to clear, and also from clear back to opaque.
    /// </summary>
    public float timeToFade = 1f;

    /// <summary>
    /// Seconds a screen's text stays fully uncovered between the two fades. With the defaults, each
    /// screen lasts 1 + 1 + 1 = 3 seconds.
    /// </summary>
    public float timeToStay = 1f;

    /// <summary>
    /// Timer reused by two states: it counts the delay before the animation in WaitingToStart, and
    /// it counts time within the current screen in TextDisplaying.
    /// </summary>
    private float currentTime;

    private int currentScreen;

    private ConclusionManager.State currentState;

    /// <summary>
    /// True while LoadConclusionHD runs; Update waits in TextureLoading until it clears.
    /// </summary>
    private bool isLoadingTextures;

    /// <summary>
    /// True while Initialize runs. Update stays in the Initialization state until this is false,
    /// because the objects it touches later do not exist before then.
    /// </summary>
    private bool isInitializing;

    private IEnumerator Initialize()
    {
        // The flag is set before the first yield, so it is already true when StartCoroutine
        // returns to Start. Update therefore cannot see false before the objects are built.
        this.isInitializing = true;
        yield return null;
        Transform newObject = UnityEngine.Object.Instantiate(this.labelPrefab) as Transform;
        this.label1 = newObject.GetComponent<TextMesh>();
        newObject = UnityEngine.Object.Instantiate(this.labelPrefab) as Transform;
        this.label2 = newObject.GetComponent<TextMesh>();
        newObject = UnityEngine.Object.Instantiate(this.labelPrefab) as Transform;
        this.label3 = newObject.GetComponent<TextMesh>();
        newObject = UnityEngine.Object.Instantiate(this.conclusionPrefab) as Transform;
        this.conclusionRenderer = newObject.GetComponentInChildren<Renderer>();
        newObject = UnityEngine.Object.Instantiate(this.whiteScreenPrefab) as Transform;
        this.whiteScreen = newObject.GetComponentInChildren<Renderer>();
        // The three labels are stacked vertically at fixed world heights. The overlay is moved
        // along z, away from the labels and the picture.
        this.label1.transform.position = new Vector3(0f, 0.7f, 0f);
        this.label2.transform.position = new Vector3(0f, 0.1f, 0f);
        this.label3.transform.position = new Vector3(0f, -0.5f, 0f);
        this.whiteScreen.transform.position = new Vector3(0f, 0f, -4f);
        this.conclusionRenderer.transform.rotation = Quaternion.Euler(270f, 180f, 0f);
        this.whiteScreen.transform.rotation = Quaternion.Euler(270f, 180f, 0f);
        // The overlay takes the texture of the first Renderer found on this object or its
        // children. Only its colour alpha is changed afterwards.
        this.whiteScreen.material.mainTexture = base.GetComponentInChildren<Renderer>().material.mainTexture;
        this.isInitializing = false;
    }

    private IEnumerator LoadConclusionHD()
    {
        // The flag is raised before yielding so that Update, which moved to TextureLoading in the
        // same frame it started this coroutine, keeps waiting.
        this.isLoadingTextures = true;
        yield return null;
        this.conclusionRenderer.material.mainTexture = (Resources.Load("Conclusion/conclusion") as Texture2D);
        // Frees assets no longer referenced after the texture swap. The flag is cleared only once
        // the unload has completed.
        yield return Resources.UnloadUnusedAssets();
        this.isLoadingTextures = false;
    }

    /// <summary>
    /// Writes the three label texts for a screen index. Indices 0 and 1 clear all labels, so the
    /// first two screens show only the overlay fade. No case has a default, so any other index
    /// leaves the previous texts in place. label3 is set to empty in every case.
    /// </summary>
    private void SetTextID(int textID)
    {
        switch (textID)
        {
            case 0:
            case 1:
                this.label1.text = string.Empty;
                this.label2.text = string.Empty;
                this.label3.text = string.Empty;
                break;
            case 2:
                this.label1.text = "Game published by";
                this.label2.text = "EVDENIX";
                this.label3.text = string.Empty;
                break;
            case 3:
                this.label1.text = "Game design by";
                this.label2.text = "Alex Morel";
                this.label3.text = string.Empty;
                break;
            case 4:
                this.label1.text = "Artwork by";
                this.label2.text = "Sam Riviere";
                this.label3.text = string.Empty;
                break;
            case 5:
                this.label1.text = "Artwork also by";
                this.label2.text = "Leo Martin";
                this.label3.text = string.Empty;
                break;
            case 6:
                this.label1.text = "The cat by";
                this.label2.text = "Bulba";
                this.label3.text = string.Empty;
                break;
            case 7:
                this.label1.text = "Programmed by";
                this.label2.text = "Paul Girard";
                this.label3.text = string.Empty;
                break;
            case 8:
                this.label1.text = "Music by";
                this.label2.text = "Marc Dupuis";
                this.label3.text = string.Empty;
                break;
            case 9:
                this.label1.text = "Translation";
                this.label2.text = "A lot of kind people";
                this.label3.text = string.Empty;
                break;
            case 10:
                this.label1.text = "Voice acting";
                this.label2.text = "Bulba";
                this.label3.text = string.Empty;
                break;
            case 11:
                this.label1.text = "Meowmeow";
                this.label2.text = "Meow";
                this.label3.text = string.Empty;
                break;
            case 12:
                this.label1.text = "Stand by";
                this.label2.text = "me";
                this.label3.text = string.Empty;
                break;
            case 13:
                this.label1.text = "Sushi cooked by";
                this.label2.text = "Gordon Ramsay";
                this.label3.text = string.Empty;
                break;
            case 14:
                this.label1.text = "Duck's sound";
                this.label2.text = "Quack quack";
                this.label3.text = string.Empty;
                break;
            case 15:
                this.label1.text = "Game designer's relationship status";
                this.label2.text = "Single";
                this.label3.text = string.Empty;
                break;
            case 16:
                this.label1.text = "Chances to find love during a staff roll";
                this.label2.text = "0.4%";
                this.label3.text = string.Empty;
                break;
            case 17:
                this.label1.text = "Quiddich advisor";
                this.label2.text = "J.K. Rowling";
                this.label3.text = string.Empty;
                break;
            case 18:
                this.label1.text = "11th command";
                this.label2.text = "Bulba thou shalt share with your friends";
                this.label3.text = string.Empty;
                break;
            case 19:
                this.label1.text = "First ninja";
                this.label2.text = "Unidentified";
                this.label3.text = string.Empty;
                break;
            case 20:
                this.label1.text = "Second ninja";
                this.label2.text = "Margaret Thatcher";
                this.label3.text = string.Empty;
                break;
            case 21:
                this.label1.text = "Toilets";
                this.label2.text = "First on your left after the door";
                this.label3.text = string.Empty;
                break;
            case 22:
                this.label1.text = "Sound advisor";
                this.label2.text = "Ludwig von Beethoven";
                this.label3.text = string.Empty;
                break;
            case 23:
                this.label1.text = "Player who finished Bulba without tilting the iPhone";
                this.label2.text = "Chuck Norris";
                this.label3.text = string.Empty;
                break;
            case 24:
                this.label1.text = "Bulba the cat";
                this.label2.text = "Kim Jong Il";
                this.label3.text = string.Empty;
                break;
            case 25:
                this.label1.text = "Eric Cartman voiced by";
                this.label2.text = "Kim Jong Il";
                this.label3.text = string.Empty;
                break;
            case 26:
                this.label1.text = "First man to walk on the moon";
                this.label2.text = "Kim Jong Il";
                this.label3.text = string.Empty;
                break;
            case 27:
                this.label1.text = "JFK's assassin";
                this.label2.text = "Kim Jong Il";
                this.label3.text = string.Empty;
                break;
            case 28:
                this.label1.text = "45th president of United states";
                this.label2.text = "Bulba the cat";
                this.label3.text = string.Empty;
                break;
            case 29:
                this.label1.text = "Staff roll by";
                this.label2.text = "Bulba the cat";
                this.label3.text = string.Empty;
                break;
            case 30:
                this.label1.text = "Plumbing";
                this.label2.text = "Mario";
                this.label3.text = string.Empty;
                break;
            case 31:
                this.label1.text = "Evil crow by";
                this.label2.text = "Alfred Hitchcock";
                this.label3.text = string.Empty;
                break;
            case 32:
                this.label1.text = "Not appearing in this game";
                this.label2.text = "John Cleese";
                this.label3.text = string.Empty;
                break;
            case 33:
                this.label1.text = "First explorer to reach level 60";
                this.label2.text = "Christopher Columbus";
                this.label3.text = string.Empty;
                break;
            case 34:
                this.label1.text = "Bulba jump choreography by";
                this.label2.text = "Spiderman";
                this.label3.text = string.Empty;
                break;
            case 35:
                this.label1.text = "Great singer";
                this.label2.text = "Alina Orlova";
                this.label3.text = string.Empty;
                break;
            case 36:
                this.label1.text = "Facial expression advisor";
                this.label2.text = "Steven Seagal";
                this.label3.text = string.Empty;
                break;
            case 37:
                this.label1.text = "Customer relationship";
                this.label2.text = "Darth Vader";
                this.label3.text = string.Empty;
                break;
            case 38:
                this.label1.text = "Arnold Schwarzenegger";
                this.label2.text = "He'll be back";
                this.label3.text = string.Empty;
                break;
            case 39:
                this.label1.text = "Hair stylist";
                this.label2.text = "Captain Kirk";
                this.label3.text = string.Empty;
                break;
            case 40:
                this.label1.text = "Length of this staff roll";
                this.label2.text = "Long";
                this.label3.text = string.Empty;
                break;
            case 41:
                this.label1.text = "I should have sell it on eBay";
                this.label2.text = "Frodo";
                this.label3.text = string.Empty;
                break;
            case 42:
                this.label1.text = string.Empty;
                this.label2.text = "And now for something completely different";
                this.label3.text = string.Empty;
                break;
            case 43:
                this.label1.text = string.Empty;
                this.label2.text = "THE END";
                this.label3.text = string.Empty;
                break;
        }
    }

    private void Start()
    {
        // The music plays only when the stored "Music" preference is exactly 1.
        if (PlayerPrefs.GetInt("Music") == 1)
        {
            base.audio.Play();
        }
        // Poses the object on the first frame of "finish" so nothing jumps when the clip later
        // starts.
        base.gameObject.SampleAnimation(base.animation["finish"].clip, 0f);
        // With ClampForever the clip holds its last frame and its normalizedTime keeps growing
        // past 1. The WaitingToStart branch relies on that to detect that the clip has ended.
        base.animation.wrapMode = WrapMode.ClampForever;
        this.currentTime = 0f;
        // Initialize sets its busy flag synchronously before this line returns, so setting the
        // state afterwards is still safe.
        base.StartCoroutine(this.Initialize());
        this.currentState = ConclusionManager.State.Initialization;
    }

    private void Update()
    {
        switch (this.currentState)
        {
            case ConclusionManager.State.Initialization:
                if (!this.isInitializing)
                {
                    // The texture load can start only now, because it writes to
                    // conclusionRenderer, which Initialize creates.
                    base.StartCoroutine(this.LoadConclusionHD());
                    this.currentState = ConclusionManager.State.TextureLoading;
                }
                return;
            case ConclusionManager.State.TextureLoading:
                if (!this.isLoadingTextures)
                {
                    // The loading page is hidden only once the texture is in place, so the screen
                    // is not shown half-built.
                    this.currentState = ConclusionManager.State.WaitingToStart;
                    if (LoadingPage.Instance != null)
                    {
                        LoadingPage.Instance.Hide();
                    }
                }
                return;
            case ConclusionManager.State.WaitingToStart:
                // The first branch starts the clip once the delay has passed; after that,
                // isPlaying stays true and blocks it. The second branch then waits for
                // normalizedTime to pass 1. Until then the timer keeps accumulating.
                if (this.currentTime > this.waitingTime && !base.animation.isPlaying)
                {
                    base.animation.Play("finish");
                }
                else if (base.animation["finish"].normalizedTime > 1f)
                {
                    this.currentState = ConclusionManager.State.TextDisplaying;
                    // The timer is reset here because TextDisplaying reuses it as the per-screen
                    // clock.
                    this.currentScreen = 0;
                    this.currentTime = 0f;
                    this.SetTextID(this.currentScreen);
                }
                else
                {
                    this.currentTime += Time.deltaTime;
                }
                break;
            case ConclusionManager.State.TextDisplaying:
                // First phase: the overlay's alpha drops from 1 to 0. For example, at 0.25 s with
                // timeToFade 1, alpha is 0.75.
                if (this.currentTime < this.timeToFade)
                {
                    Color color = Color.white;
                    color.a = 1f - this.currentTime / this.timeToFade;
                    this.whiteScreen.material.SetColor("_Color", color);
                }
                else if (this.currentTime < this.timeToFade + this.timeToStay)
                {
                    Color color = Color.white;
                    color.a = 0f;
                    this.whiteScreen.material.SetColor("_Color", color);
                }
                else if (this.currentTime < this.timeToFade * 2f + this.timeToStay)
                {
                    if (this.currentScreen < this.screenCount - 1)
                    {
                        Color color = Color.white;
                        color.a = (this.currentTime - this.timeToFade - this.timeToStay) / this.timeToFade;
                        this.whiteScreen.material.SetColor("_Color", color);
                    }
                }
                else
                {
                    // Once past all three phases, the index advances. The timer is not reset when
                    // the index goes past the end, so this branch runs again on every later frame.
                    this.currentScreen++;
                    if (this.currentScreen >= this.screenCount)
                    {
                        // Turning off looping lets the current pass of the music finish. The scene
                        // is left only once the audio has stopped.
                        this.audio.loop = false;
                        if (!this.audio.isPlaying)
                        {
                            if (LoadingPage.Instance != null)
                            {
                                LoadingPage.Instance.Show();
                            }
                            Application.LoadLevel(0);
                        }
                    }
                    else
                    {
                        this.currentTime = 0f;
                        this.SetTextID(this.currentScreen);
                    }
                }
                this.currentTime += Time.deltaTime;
                break;
        }
        // Any ended touch or left-button release leaves the sequence immediately, from any state.
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Ended)
            {
                if (LoadingPage.Instance != null)
                {
                    LoadingPage.Instance.Show();
                }
                Application.LoadLevel(0);
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (LoadingPage.Instance != null)
            {
                LoadingPage.Instance.Show();
            }
            Application.LoadLevel(0);
        }
    }
}
