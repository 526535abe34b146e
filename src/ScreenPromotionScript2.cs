using UnityEngine;

/// <summary>
/// Script for the promotional Screen
/// </summary>
public class ScreenPromotionScript2 : MonoBehaviour
{
    /// <summary>
    /// Prefab of Promotional Web View for Play from click
    /// </summary>
    public GameObject promoWebViewPrefab;

    /// <summary>
    /// The cross promotion script on the singleton (execution) GamObject
    /// </summary>
    private CrossPromotionScript2 crossPromotionScript = null;

    /// <summary>
    /// The overlay of the main screen
    /// </summary>
    private MainScreenOverlay overlay = null;

    /// <summary>
    /// Wait state - whether we are waiting for a promotion to load and then animate
    /// </summary>
    private WaitState waitState = WaitState.None;

    /// <summary>
    /// The screen state of this promotion screen
    /// </summary>
    private ScreenState state = ScreenState.SCREENEMPTY;

    /// <summary>
    /// The Promotion scene
    /// </summary>
    private PromotionScene promotionScene = null;

    #region unity callbacks

    //Ensure animation is at certain point as soon as this 
    //object is created - so we don't see it suddenly appear
    //then disappear before our animation takes place
    void Awake()
    {
        // Park the animation at its first frame at once, so the screen does not flash up in its
        // final pose before the real animation starts.
        AnimationHelper.SetToPercentage(animation, 0f);
    }

    // Use this for initialization
    void Start()
    {
        //Find promo
        crossPromotionScript = (CrossPromotionScript2)FindObjectOfType(typeof(CrossPromotionScript2));
        promotionScene = UnityObjectHelper.FindObjectByType<PromotionScene>();

        // The spinner stays on until LoadImage swaps it for the promotional picture.
        LoadingAnimation(true);
    }
	
    // Update is called once per frame
    void Update()
    {
        //Watch for the promotion to finish loading
        if (crossPromotionScript != null &&
            crossPromotionScript.hasLoaded == true &&
            state == ScreenState.SCREENEMPTY)
        {
            // This runs only while the screen is empty. Success sets it full, so it runs once. A
            // missing texture destroys this screen instead.
            LoadImage();
        }

        //Then wait until it is loaded and run the animation
        if (IsLoaded())
        {
            // Nothing plays until PlayScreenAnimation or ShowScreen sets a wait state, even after
            // the image is in. The state is reset to None so the text and animation run once per
            // request.
            if (waitState == WaitState.WaitForLoadAndAnimate)
            {
                LoadCustomText();
                AnimationHelper.SetToPercentageAndPlay(animation, 0f);
                waitState = WaitState.None;	
            }
            else if (waitState == WaitState.WaitForLoadAndShowImmediately)
            {
                LoadCustomText();
                // Percentage 1 jumps to the end of the animation, so the screen appears fully
                // shown with no transition.
                AnimationHelper.SetToPercentageAndPlay(animation, 1f);
                waitState = WaitState.None;
            }
        }
    }

    void OnTouch(UnityInputDetectorTouch t)
    {
    }

    void LoadCustomText()
    {
        string moreGamesText = CrossPromotionScript2.GetCustomTextForLanguage(Application.systemLanguage, "moreapps");
        // A null or empty translation leaves the text meshes as authored.
        if (moreGamesText != null && moreGamesText.Length > 0)
        {
            //Precisely :
            //1. Find the text meshes in the children (can be multi font or mono font)
            //2. Set their text to moreGamesText
            //3. Commit all changes
            //Item 3 above is important because updating the text in code directly
            //- as opposed to updating within Unity - won't be rendered until we
            //'commit' the changes

            System.Collections.Generic.List<tk2dMultiFontTextMesh> textsMF = new System.Collections.Generic.List<tk2dMultiFontTextMesh>(GetComponentsInChildren<tk2dMultiFontTextMesh>());
            foreach (tk2dMultiFontTextMesh text in textsMF)
            {
                text.text = moreGamesText;
                text.Commit();
            }

            System.Collections.Generic.List<tk2dTextMesh> textsMonoFont = new System.Collections.Generic.List<tk2dTextMesh>(GetComponentsInChildren<tk2dTextMesh>());
            foreach (tk2dTextMesh text in textsMonoFont)
            {
                text.text = moreGamesText;
                text.Commit();
            }
        }
    }

    void LoadImage()
    {
        Texture2D t = crossPromotionScript.GetPromotionalTexture();
        if (t != null)
        {
            //Set Image to promotional texture
            GameObject promotionalImage = GameObject.Find(this.name + "/PromotionalImage");
            promotionalImage.GetComponent<TexturePlane>().UpdateNow();
            promotionalImage.renderer.sharedMaterial.mainTexture = t;

            //Remove the loading image animation
            LoadingAnimation(false);
            // The picture is only shown after its texture is assigned, so an empty plane never
            // appears.
            promotionalImage.renderer.enabled = true;
            state = ScreenState.SCREENFULL;
        }
        else
        {
            //Remove this ScreenPromotion - so it won't be displayed, trying to load again
            Destroy(this.gameObject);
        }
    }

    void LoadingAnimation(bool turnOn)
    {
        GameObject loadAnim = GameObject.Find(this.name + "/LoadingImage");
        if (turnOn == true)
        {
            Debug.Log("PlayAnimation");
            loadAnim.renderer.enabled = true;
            loadAnim.GetComponent<tk2dAnimatedSprite>().Play();
        }
        else
        {
            Debug.Log("StopAnimation");
            loadAnim.renderer.enabled = false;
        }
    }

    #endregion

    #region Private enums

    private enum WaitState
    {
        None,
        WaitForLoadAndAnimate,
        WaitForLoadAndShowImmediately,
    }

    private enum ScreenState
    {
        SCREENEMPTY,
        SCREENFULL,
    }

    #endregion

    #region public methods

    public bool IsLoaded()
    {
        return (state == ScreenState.SCREENFULL);
    }

    public void PlayScreenAnimation()
    {
        waitState = WaitState.WaitForLoadAndAnimate;
    }

    public void ShowScreen()
    {
        // Needs Start to have run first, or crossPromotionScript is null. A texture already at
        // hand is shown at once, otherwise it animates in.
        if (crossPromotionScript.GetPromotionalTexture() != null)
        {
            waitState = WaitState.WaitForLoadAndShowImmediately;
        }
        else
        {
            waitState = WaitState.WaitForLoadAndAnimate;
        }
    }

    #endregion

    #region Events

    void OnScreenAnimation()
    {
        // This is called by name, not from this class. It needs a child named PopUpSound with an
        // audio source.
        transform.FindChild("PopUpSound").audio.Play();
    }

    #endregion
}
