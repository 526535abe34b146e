using UnityEngine;

/// <summary>
/// Script for the button that should appear on the promotional screen.
/// </summary>
public class SubscribeButton : MonoBehaviour
{
    public string subscribeLink = string.Empty;
    private tk2dTextMesh text = null;
    private tk2dMultiFontTextMesh multiText = null;

    void Start()
    {
        // A link stored in PlayerPrefs overrides the one set in the inspector.
        if (PlayerPrefs.HasKey("subscribeLink"))
        {
            subscribeLink = PlayerPrefs.GetString("subscribeLink");
        }

        this.text = transform.Find("text").GetComponent<tk2dTextMesh>();
        // If the child named text has neither mesh type, SetText later throws.
        if (this.text == null)
        {
            this.multiText = transform.Find("text").GetComponent<tk2dMultiFontTextMesh>();
        }
    }

    void Update()
    {
    }

    void OnTouchRelease(UnityInputDetectorTouch t)
    {
        // With an empty link, a touch does nothing.
        if (this.subscribeLink != string.Empty)
        {
            Application.OpenURL(this.subscribeLink);
        }
    }

    /// <summary>
    /// Sets the custom text of the button.
    /// </summary>
    /// <param name="txt">The text</param>
    public void SetText(string txt)
    {
        if (this.text != null)
        {
            this.text.text = txt;
            this.text.Commit();
        }
        else
        {
            this.multiText.text = txt;
            this.multiText.Commit();
        }
    }
}
