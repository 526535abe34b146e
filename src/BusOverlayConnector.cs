/*
 * Passes the main-screen overlay's promotion, sound and music toggles through to the
 * PersistentData singleton. Each setter writes its flag and calls Save.
 */
using UnityEngine;


public class BusOverlayConnector : IMainScreenOverlayConnector
{
    public BusOverlayConnector()
    {
    }

    public bool GetShowPromotion()
    {
        return PersistentData.Get().showPromotion;
    }

    public bool GetSoundEnabled()
    {
        return PersistentData.Get().soundEnabled;
    }

    public bool GetMusicEnabled()
    {
        return PersistentData.Get().musicEnabled;
    }

    public void SetShowPromotion(bool on)
    {
        PersistentData.Get().showPromotion = on;
        PersistentData.Get().Save();
    }

    public void SetSoundEnabled(bool on)
    {
        PersistentData.Get().soundEnabled = on;
        PersistentData.Get().Save();
    }

    public void SetMusicEnabled(bool on)
    {
        PersistentData.Get().musicEnabled = on;
        PersistentData.Get().Save();
    }

    /// <summary>
    /// The parents page open and close hooks are empty.
    /// </summary>
    public void CloseParentsPage()
    {
              
    }

    public void OpenParentsPage()
    {

    }
}
