/*
 * Keeps one shared instance, created in the static constructor, through which callers raise
 * key-down notifications; KeyDown passes the key string on to the handlers subscribed to
 * KeyDownEvent on that instance.
 */
namespace DrabeTia.UI.Interfaces
{
    public class UIBaseStaticEventRegistry
    {
        private static readonly UIBaseStaticEventRegistry instance;
        static UIBaseStaticEventRegistry()
        {
            instance = new UIBaseStaticEventRegistry();
        }

        public static UIBaseStaticEventRegistry Instance { get => instance; }
        public delegate void OnHandleKeyDown(string key);

        public event OnHandleKeyDown KeyDownEvent;

        public void KeyDown(string key)
        {
            // The null-conditional call makes KeyDown do nothing when no handler is subscribed.
            KeyDownEvent?.Invoke(key);
        }
    }
}
