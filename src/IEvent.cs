/// <summary>
/// Stage event that EventActivater fires with SetActive(true) and EventInit resets.
/// </summary>
public interface IEvent
{
    void SetActive(bool isActive);

    void EventInit();
}
