/// <summary>
/// What the main screen overlay asks of the game: whether the promotion is shown.
/// </summary>
public interface IMainScreenOverlayConnector
{
	bool GetShowPromotion();
}
