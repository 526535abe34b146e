/*
 * Runs a scene change behind a splash. A static call records the target scene and adds the
 * "loader" scene, then Start keeps this object alive across loads and starts a state-machine
 * coroutine. When OnAnimatedIn runs, the animation pauses and the logo scales in; the end of that
 * tween starts the target's music and loads "empty". ProcessStates then loads the target, waits
 * for additional scenes and every tk2dTextureLoader, fades the logo and background, and resumes
 * the animation. OnAnimatedOut clears the static loading flag and destroys the object; nextScene
 * and loading are shared statics read through IsLoading and GetCurrentScene.
 */
using UnityEngine;

public class LoaderSplash : DispatchingMonoBehaviour
{
    private enum State
    {
        AnimatingIn,
        LoadingEmpty,
        LoadingScene,
        LoadingAtlases,
        LoadingOverlay,
        AnimatingOut,
    }
    private State state;
    private static string nextScene;
    private static bool loading;
    /// <summary>
    /// Guards the LoadingEmpty step so the target scene is requested once.
    /// </summary>
    private bool isNextSceneLoaded;
    private tk2dTextureLoader atlasLoader;

    public static void LoadScene(string sceneName)
    {
        // Both statics are set before the loader scene is added, so Start and IsLoading see the
        // new target; loading stays true until OnAnimatedOut.
        LoaderSplash.nextScene = sceneName;
        LoaderSplash.loading = true;

        // Additive, so the current scene stays up under the splash until "empty" replaces it.
        Application.LoadLevelAdditive("loader");

    }

    private System.Collections.Generic.List<AudioVolumeControl> musics;

    private void Start()
    {
        Debug.Log("Start loader");
        ToggleBusCamera(false);

        // FindChild looks among direct children by name; both children must exist, since
        // ToggleLogo and the fades use them without null checks.
        this._logo = transform.FindChild("Sprite");
        this._background = transform.FindChild("whitebackground");
        ToggleLogo(false);

        DispatchMessage("OnStartLoadSequence", null);
		
		
        // Needed because the later non-additive loads of "empty" and the target scene would
        // otherwise destroy this object and stop ProcessStates.
        DontDestroyOnLoad(gameObject);

        state = State.AnimatingIn;
        isNextSceneLoaded = false;
        animation.Play();
        // Sample applies the first animation pose at once, before the next frame renders.
        animation.Sample();

        StartCoroutine(ProcessStates());
    }

    private void OnAnimatedIn()
    {
        // Speed 0 here and 1 in the LoadingAtlases step bracket the whole wait, so the animation
        // holds while loading runs.
        AnimationHelper.SetPlaySpeed(animation, 0);
        ToggleLogo(true);
    }

    private Transform _logo;
    private Transform _background;
    private void ToggleLogo(bool toggle)
    {
        if (toggle)
        {
            this._logo.gameObject.SetActive(true);
            iTweenParams tweenParams = new iTweenParams();
            tweenParams.time = 0.25f;
            tweenParams.scale = Vector3.zero;
            tweenParams.onCompleteTarget = this.gameObject;
            // When the 0.25 s scale-up from zero finishes, StartAnimationIn starts the loading, so
            // nothing loads before the logo is shown.
            tweenParams.onComplete = "StartAnimationIn";
            iTween.ScaleFrom(this._logo.gameObject, tweenParams.ToHash());
        }
        else
        {
            this._logo.gameObject.SetActive(false);
        }
    }

    private void StartAnimationIn()
    {
        MusicManager.StartMusicFor(LoaderSplash.nextScene);
        StartCoroutine(LoadLevelEmpty());
    }

    private void OnAnimatedOut()
    {
        // Cleared before the message, so OnLoadAnimationComplete listeners already see IsLoading
        // return false.
        loading = false;
        DispatchMessage("OnLoadAnimationComplete", null);
        Destroy(this.gameObject);
    }

    System.Collections.IEnumerator LoadLevelEmpty()
    {
        // Waits one frame, then replaces the loaded scenes with "empty"; only after that request
        // does the state move to LoadingEmpty, where ProcessStates waits for
        // Application.isLoadingLevel to clear.
        yield return null;

        Application.LoadLevel("empty");

        state = State.LoadingEmpty;
    }

    System.Collections.IEnumerator LoadNextLevel()
    {
        AsyncOperation async = Application.LoadLevelAsync(nextScene);
        async.allowSceneActivation = false;

        while (!async.isDone)
        {
            if (async.progress >= 0.9f)
            {
                break;
            }
            yield return null;
        }

        async.allowSceneActivation = true;
        state = State.LoadingScene;
    }
    private void LoadNextScene()
    {
        Application.LoadLevel(LoaderSplash.nextScene);
        state = State.LoadingScene;

    }
    System.Collections.IEnumerator ProcessStates()
    {
        // Each pass ends with the yield below, so the loop makes at most one pass per frame even
        // when a branch does not yield itself; it stops only when the object is destroyed.
        while (true)
        {
            if (state == State.LoadingEmpty)
            {
                if (!Application.isLoadingLevel)
                {
                    if (!isNextSceneLoaded)
                    {
                        // LoadNextScene already moves the state to LoadingScene, so the flag is a
                        // second guard against loading the target twice.
                        LoadNextScene();
                        isNextSceneLoaded = true;
                    }
                }
                else
                {
                    yield return null;
                }
            }
            else if (state == State.LoadingScene)
            {
                if (!Application.isLoadingLevel)
                {
                    // The state moves before the message, so scene loads started by
                    // OnLoadAdditionalScenes listeners are waited out in the LoadingOverlay step.
                    state = State.LoadingOverlay;
                    DispatchMessage("OnLoadAdditionalScenes", null);
                    yield return null;
                }
                else
                {
                    yield return null;
                }
            }
            else if (state == State.LoadingOverlay)
            {
                if (!Application.isLoadingLevel)
                {
                    state = State.LoadingAtlases;
                    yield return null;
                }
                else
                {
                    yield return null;
                }
            }
            else if (state == State.LoadingAtlases)
            {
                // First pass looks for any texture loader; if the scene has none, the fades are
                // skipped and the way out starts at once. If one is found, later passes poll them
                // all.
                if (atlasLoader == null)
                {
                    atlasLoader = FindObjectOfType(typeof(tk2dTextureLoader)) as tk2dTextureLoader;
                    if (atlasLoader == null)
                    {
                        state = State.AnimatingOut;
                        AnimationHelper.SetPlaySpeed(this.animation, 1.0f);
                        DispatchMessage("OnLoadSequenceComplete", null);
                        yield return null;
                    }

                }
                else
                {
                    // Every loader in the scene counts, not only the stored one; one unfinished
                    // loader keeps the state here, and the check repeats next frame.
                    tk2dTextureLoader[] loaders = FindObjectsOfType(typeof(tk2dTextureLoader)) as tk2dTextureLoader[];
                    bool allDone = true;
                    foreach (tk2dTextureLoader loader in loaders)
                    {
                        if (loader.isDoneLoading() == false)
                        {
                            allDone = false;
                        }
                    }

                    if (allDone)
                    {
                        state = State.AnimatingOut;

                        StartCoroutine(FadeOutLogo(0.3f));
                        StartCoroutine(FadeOutBackground(0.3f));

                        AnimationHelper.SetPlaySpeed(this.animation, 1.0f);
                        DispatchMessage("OnLoadSequenceComplete", null);
                    }

                    yield return null;
                }
            }

            yield return null;
        }
    }

    public static bool IsLoading()
    {
        return loading;
    }

    /// <summary>
    /// Still returns the last requested scene after loading ends, since nothing clears nextScene.
    /// </summary>
    public static string GetCurrentScene()
    {
        return LoaderSplash.nextScene;
    }

    private void ToggleBusCamera(bool toggle)
    {
    }

    /// <summary>
    /// Alpha runs from 1 to 0 over fadeTime, and Color.Lerp clamps its factor: with 0.3 s the alpha
    /// is 0.5 at 0.15 s and stays 0 after 0.3 s. The loop ends when this object is destroyed.
    /// </summary>
    private System.Collections.IEnumerator FadeOutLogo(float fadeTime)
    {
        Debug.Log("fade start");
        tk2dSprite logoSprite = this._logo.GetComponentInChildren<tk2dSprite>();
        var elapsedTime = 0.0f;
        while (true)
        {
            elapsedTime += Time.deltaTime;
            Color lerpedColor = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), elapsedTime / fadeTime);
            logoSprite.color = lerpedColor;

            yield return null;
        }

    }
    /// <summary>
    /// Same fade as FadeOutLogo, applied to the first tk2dSprite under the background child.
    /// </summary>
    private System.Collections.IEnumerator FadeOutBackground(float fadeTime)
    {
        Debug.Log("fade background start");
        tk2dSprite backgroundSprite = this._background.GetComponentInChildren<tk2dSprite>();
        var elapsedTime = 0.0f;
        while (true)
        {
            elapsedTime += Time.deltaTime;
            Color lerpedColor = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), elapsedTime / fadeTime);
            backgroundSprite.color = lerpedColor;

            yield return null;
        }    
    }
}
