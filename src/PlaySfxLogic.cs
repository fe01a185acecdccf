/// <summary>Plays the sound effect for a notification.</summary>
public interface PlaySfxLogic {
	void Play(Common.Notification.Notification notification);
}
