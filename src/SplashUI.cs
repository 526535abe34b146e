using UnityEngine;
using System.Collections;

public class SplashUI : DispatchingMonoBehaviour 
{
	private SplashBus _bus;
	private Transform _logo;
	private Transform _playButton;
    private Vector3 _playButtonScale = Vector3.zero;
    private Vector3 _logoScale;
	private AudioSource soundLogo;
	private AudioSource soundShowButton;

    // Use this for initialization
    void Start () 
    {
		_bus = UnityObjectHelper.FindObjectByType<SplashBus>();
		_bus.AddEventListener(gameObject);
		soundLogo = transform.Find("SoundLogo").audio;
		soundShowButton = transform.Find("SoundShowButton").audio;

        InitButtons();
    }

	void InitButtons() {
		_logo = transform.FindChild("LogoSprite");
		_logoScale = _logo.localScale;
		_logo.localScale = Vector3.zero;
		
		_playButton = transform.FindChild("backbutton");
		_playButtonScale = _playButton.localScale;
		_playButton.localScale = Vector3.zero;
	}

	void OnPositionReached() {
		StartCoroutine(LogoPopup(1f));
		soundLogo.PlayDelayed(1f);
	}

	private IEnumerator LogoPopup(float delay) {
		yield return new WaitForSeconds(delay);

		iTweenParams p = new iTweenParams();
		p.scale = _logoScale;
		p.onCompleteTarget = gameObject;
		p.onComplete = "ShowPlayButton";
		p.easeType = iTween.EaseType.easeOutBounce;
		p.time = 0.5f;
		iTween.ScaleTo(_logo.gameObject, p.ToHash());
	}

	private void ShowPlayButton() {
		StartCoroutine(ShowPlayButtonRoutine(0.2f));
		soundShowButton.PlayDelayed(0.2f);
	}
	
	private IEnumerator ShowPlayButtonRoutine(float delay) {
		yield return new WaitForSeconds(delay);
		
		iTweenParams p = new iTweenParams();
		p.scale = _playButtonScale;
		p.easeType = iTween.EaseType.easeOutBounce;
		p.time = 0.5f;
		iTween.ScaleTo(_playButton.gameObject, p.ToHash());
		
		DispatchMessage("PlayButtonShowed", null);
	}

    private bool quiting = false;

    void Update()
    {
        if (quiting)
            return;
        
        #if !(UNITY_XBOX360)
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            quiting = true;
            Application.Quit();
        }
        #endif
    }
}
