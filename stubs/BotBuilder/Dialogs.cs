// Stand-in for Bot Builder v3 dialogs: a dialog stack per conversation and user data per user, kept in
// memory across requests; Wait, Call, Done, PostAsync and PromptDialog.Choice.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Autofac;
using Microsoft.Bot.Builder.Dialogs.Internals;
using Microsoft.Bot.Connector;

namespace Microsoft.Bot.Builder.Dialogs
{
    public interface IDialog<out T>
    {
        Task StartAsync(IDialogContext context);
    }

    public interface IAwaiter<out T> : INotifyCompletion
    {
        bool IsCompleted { get; }
        T GetResult();
    }

    public interface IAwaitable<out T>
    {
        IAwaiter<T> GetAwaiter();
    }

    public delegate Task ResumeAfter<in T>(IDialogContext context, IAwaitable<T> result);

    public interface IBotDataBag
    {
        bool TryGetValue<T>(string key, out T value);
        void SetValue<T>(string key, T value);
    }

    public interface IDialogContext
    {
        IActivity Activity { get; }
        IBotDataBag UserData { get; }
        IMessageActivity MakeMessage();
        Task PostAsync(IMessageActivity message);
        Task PostAsync(string text);
        void Wait<R>(ResumeAfter<R> resume);
        void Wait(ResumeAfter<IMessageActivity> resume);
        void Call<R>(IDialog<R> child, ResumeAfter<R> resume);
        void Done<R>(R value);
    }

    /// <summary>
    /// A result already at hand: the value, or the exception that awaiting it throws.
    /// </summary>
    sealed class Awaitable<T> : IAwaitable<T>, IAwaiter<T>
    {
        readonly Func<object> _result;

        public Awaitable(Func<object> result)
        {
            _result = result;
        }

        public IAwaiter<T> GetAwaiter() => this;
        public bool IsCompleted => true;
        public T GetResult() => (T)_result();
        public void OnCompleted(Action continuation) => continuation();
    }

    sealed class BotDataBag : IBotDataBag
    {
        readonly ConcurrentDictionary<string, object> _data;

        public BotDataBag(ConcurrentDictionary<string, object> data)
        {
            _data = data;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            var found = _data.TryGetValue(key, out var stored) && stored is T;
            value = found ? (T)stored : default(T);
            return found;
        }

        public void SetValue<T>(string key, T value)
        {
            _data[key] = value;
        }
    }

    /// <summary>
    /// One conversation's dialog stack. A message takes the top frame's pending handler, which must
    /// Wait again for the next one; a child frame resumes its parent with its result or with its exception.
    /// </summary>
    sealed class DialogContext : IDialogContext
    {
        sealed class Frame
        {
            public Func<Func<object>, Task> Pending;
            public Func<Func<object>, Task> Resume;
        }

        readonly List<Frame> _stack = new List<Frame>();
        readonly Queue<Func<Task>> _steps = new Queue<Func<Task>>();
        IConnectorClient _client;

        public IActivity Activity { get; private set; }
        public IBotDataBag UserData { get; private set; }

        Frame Top => _stack[_stack.Count - 1];

        public async Task ReceiveAsync(IMessageActivity message, IConnectorClient client, Func<IDialog<object>> makeRoot)
        {
            Activity = message;
            // User data is read and written straight through to the in-memory store during the
            // turn. Bot Builder loads it from the state service at the start of a turn and saves
            // it at the end.
            UserData = new BotDataBag(UserDataStore.For(message.ChannelId, message.From.Id));
            _client = client;
            if (_stack.Count == 0)
            {
                var root = makeRoot();
                _stack.Add(new Frame());
                _steps.Enqueue(() => root.StartAsync(this));
            }
            _steps.Enqueue(() =>
            {
                var pending = Top.Pending ?? throw new InvalidOperationException("The dialog ended its last turn without waiting for a message.");
                Top.Pending = null;
                return pending(() => message);
            });
            while (_steps.Count > 0)
            {
                var frame = Top;
                try
                {
                    await _steps.Dequeue()();
                }
                catch (Exception ex) when (frame.Resume != null)
                {
                    var at = _stack.IndexOf(frame);
                    _stack.RemoveRange(at, _stack.Count - at);
                    _steps.Enqueue(() => frame.Resume(() => throw ex));
                }
                catch (Exception)
                {
                    _stack.Clear();
                    _steps.Clear();
                    throw;
                }
            }
        }

        public IMessageActivity MakeMessage()
        {
            return ((Activity)Activity).CreateReply();
        }

        public Task PostAsync(IMessageActivity message)
        {
            _client.Conversations.ReplyToActivity((Activity)message);
            return Task.CompletedTask;
        }

        public Task PostAsync(string text)
        {
            var message = MakeMessage();
            message.Text = text;
            return PostAsync(message);
        }

        public void Wait<R>(ResumeAfter<R> resume)
        {
            Top.Pending = result => resume(this, new Awaitable<R>(result));
        }

        public void Wait(ResumeAfter<IMessageActivity> resume)
        {
            Wait<IMessageActivity>(resume);
        }

        public void Call<R>(IDialog<R> child, ResumeAfter<R> resume)
        {
            _stack.Add(new Frame { Resume = result => resume(this, new Awaitable<R>(result)) });
            _steps.Enqueue(() => child.StartAsync(this));
        }

        public void Done<R>(R value)
        {
            var frame = Top;
            _stack.Remove(frame);
            _steps.Enqueue(() => frame.Resume(() => value));
        }
    }

    public static class Conversation
    {
        static readonly ConcurrentDictionary<string, DialogContext> _conversations = new ConcurrentDictionary<string, DialogContext>();

        public static IContainer Container { get; }

        static Conversation()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new DialogModule());
            Container = builder.Build();
        }

        /// <summary>
        /// Hands the message to the conversation's pending handler; on the conversation's first
        /// message the root dialog is made and started first.
        /// </summary>
        public static async Task SendAsync(IMessageActivity toBot, Func<IDialog<object>> MakeRoot)
        {
            // Messages of one conversation are not serialized here: two that arrive together run
            // ReceiveAsync on the same DialogContext at once. Bot Builder holds a per-conversation
            // lock for each turn.
            var context = _conversations.GetOrAdd(toBot.ChannelId + ":" + toBot.Conversation.Id, _ => new DialogContext());
            using (var scope = DialogModule.BeginLifetimeScope(Container, toBot))
            {
                await context.ReceiveAsync(toBot, scope.Resolve<IConnectorClient>(), MakeRoot);
            }
        }
    }

    public class TooManyAttemptsException : Exception
    {
        public TooManyAttemptsException(string message) : base(message)
        {
        }
    }

    public static class PromptDialog
    {
        public static void Choice(IDialogContext context, ResumeAfter<string> resume, IEnumerable<string> options, string prompt, string retry = null, int attempts = 3)
        {
            context.Call(new PromptChoice(options.ToArray(), prompt, retry ?? prompt, attempts), resume);
        }

        [Serializable]
        sealed class PromptChoice : IDialog<string>
        {
            readonly string[] _options;
            readonly string _prompt;
            readonly string _retry;
            int _attempts;

            public PromptChoice(string[] options, string prompt, string retry, int attempts)
            {
                _options = options;
                _prompt = prompt;
                _retry = retry;
                _attempts = attempts;
            }

            public async Task StartAsync(IDialogContext context)
            {
                // The options go out as plain text lines. Bot Builder's prompt shows them as
                // buttons on channels that support them.
                await context.PostAsync(_prompt + "\n\n" + string.Join("\n\n", _options));
                context.Wait(MessageReceivedAsync);
            }

            async Task MessageReceivedAsync(IDialogContext context, IAwaitable<IMessageActivity> result)
            {
                var text = ((await result).Text ?? "").Trim();
                // Only an option's whole text, in any case, is accepted. Bot Builder's prompt also
                // recognizes an option's number.
                var choice = _options.FirstOrDefault(option => string.Equals(option, text, StringComparison.OrdinalIgnoreCase));
                if (choice != null)
                    context.Done(choice);
                else if (_attempts-- > 0)
                {
                    await context.PostAsync(_retry + "\n\n" + string.Join("\n\n", _options));
                    context.Wait(MessageReceivedAsync);
                }
                else
                    throw new TooManyAttemptsException("Too many attempts");
            }
        }
    }
}

namespace Microsoft.Bot.Builder.Dialogs.Internals
{
    /// <summary>
    /// Registers the reply client, made for the service URL of the message that begins the scope.
    /// </summary>
    public sealed class DialogModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(c => new ConnectorClient(new Uri(c.Resolve<IActivity>().ServiceUrl)))
                .As<IConnectorClient>().InstancePerLifetimeScope();
        }

        public static ILifetimeScope BeginLifetimeScope(ILifetimeScope scope, IMessageActivity message)
        {
            return scope.BeginLifetimeScope(builder => builder.RegisterInstance(message).As<IActivity>());
        }
    }
}

namespace Microsoft.Bot.Builder.Scorables
{
    // MessagesController imports this namespace and uses none of its types.
    static class NamespaceMarker
    {
    }
}
