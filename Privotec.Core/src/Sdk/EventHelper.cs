/*
 * Hands keyboard events between parts that do not know each other: the pages type into the
 * keyboard elf through KeyDown (raising KeyDownEvent with the text so far), ask it to take the
 * focus through SetFocus, and a panel's F9 tag asks for the F9 accelerator through DoAcceleratorF9.
 */
namespace Privotec.Sdk
{
    public class EventHelper
    {
        public static EventHelper Instance { get; } = new EventHelper();

        public event Action<string> KeyDownEvent;
        public event Action SetFocusEvent;
        public event Action AcceleratorF9Event;

        public void KeyDown(string key) => KeyDownEvent?.Invoke(key);

        public void SetFocus() => SetFocusEvent?.Invoke();

        public void DoAcceleratorF9() => AcceleratorF9Event?.Invoke();
    }
}
