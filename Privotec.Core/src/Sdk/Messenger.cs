/*
 * Messages by type and token between view models: Register keeps the action under the recipient,
 * Send calls every action registered for the message's type and token. Recipients are held weakly,
 * so a view model that is gone no longer receives.
 */
namespace Privotec.Sdk
{
    public class Messenger
    {
        public static Messenger Default { get; } = new Messenger();

        private readonly List<(WeakReference Recipient, Type Type, string Token, Delegate Action)> _entries = new();

        public void Register<T>(object recipient, string token, Action<T> action)
        {
            lock (_entries)
                _entries.Add((new WeakReference(recipient), typeof(T), token, action));
        }

        public void Send<T>(T message, string token)
        {
            List<Action<T>> actions;
            lock (_entries)
            {
                _entries.RemoveAll(e => !e.Recipient.IsAlive);
                actions = _entries.Where(e => e.Type == typeof(T) && e.Token == token).Select(e => (Action<T>)e.Action).ToList();
            }
            foreach (var action in actions)
                action(message);
        }
    }
}
