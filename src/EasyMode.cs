/// <summary>
/// Something a hint sprite switches to easy mode when it arrives, so it shows its output value.
/// </summary>
public interface EasyMode
{
	void EnableEasyMode();
}
