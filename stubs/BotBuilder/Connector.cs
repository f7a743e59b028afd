// Stand-in for the Bot Framework Connector v3: the activity model, the reply client that posts to the
// channel at the activity's serviceUrl, and the state client over the in-memory per-user store.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Newtonsoft.Json;

namespace Microsoft.Bot.Connector
{
    public static class ActivityTypes
    {
        public const string Message = "message";
        public const string ConversationUpdate = "conversationUpdate";
        public const string ContactRelationUpdate = "contactRelationUpdate";
        public const string Typing = "typing";
        public const string Ping = "ping";
        public const string DeleteUserData = "deleteUserData";
    }

    public class ChannelAccount
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class ConversationAccount
    {
        public string Id { get; set; }
    }

    public class Attachment
    {
        public string ContentType { get; set; }
        public object Content { get; set; }
    }

    public interface IActivity
    {
        string Type { get; set; }
        string Id { get; set; }
        string ChannelId { get; set; }
        string ServiceUrl { get; set; }
        ChannelAccount From { get; set; }
        ChannelAccount Recipient { get; set; }
        ConversationAccount Conversation { get; set; }
    }

    public interface IMessageActivity : IActivity
    {
        string Text { get; set; }
        object Value { get; set; }
        IList<Attachment> Attachments { get; set; }
    }

    public interface IConversationUpdateActivity : IActivity
    {
        IList<ChannelAccount> MembersAdded { get; set; }
    }

    public class Activity : IMessageActivity, IConversationUpdateActivity
    {
        public string Type { get; set; }
        public string Id { get; set; }
        public string ChannelId { get; set; }
        public string ServiceUrl { get; set; }
        public ChannelAccount From { get; set; }
        public ChannelAccount Recipient { get; set; }
        public ConversationAccount Conversation { get; set; }
        public string ReplyToId { get; set; }
        public string Text { get; set; }
        public object Value { get; set; }
        public IList<Attachment> Attachments { get; set; }
        public IList<ChannelAccount> MembersAdded { get; set; }

        public Activity CreateReply(string text = null)
        {
            return new Activity
            {
                Type = ActivityTypes.Message,
                ChannelId = ChannelId,
                ServiceUrl = ServiceUrl,
                From = Recipient,
                Recipient = From,
                Conversation = Conversation,
                ReplyToId = Id,
                Text = text,
                Attachments = new List<Attachment>()
            };
        }

        public IConversationUpdateActivity AsConversationUpdateActivity()
        {
            return Type == ActivityTypes.ConversationUpdate ? this : null;
        }

        public StateClient GetStateClient()
        {
            // This state client works on the process's in-memory store, whereas the Bot
            // Framework's GetStateClient talks to its state service over HTTP.
            return new StateClient();
        }
    }

    public interface IConversations
    {
        void ReplyToActivity(Activity activity);
    }

    public interface IConnectorClient
    {
        IConversations Conversations { get; }
    }

    /// <summary>
    /// Posts each reply as JSON to the channel: {serviceUrl}/v3/conversations/{id}/activities/{replyToId}.
    /// </summary>
    public class ConnectorClient : IConnectorClient, IConversations
    {
        readonly Uri _baseUri;

        public ConnectorClient(Uri baseUri)
        {
            _baseUri = baseUri;
        }

        public IConversations Conversations => this;

        public void ReplyToActivity(Activity activity)
        {
            var uri = _baseUri.ToString().TrimEnd('/') + "/v3/conversations/" + Uri.EscapeDataString(activity.Conversation.Id)
                + "/activities/" + Uri.EscapeDataString(activity.ReplyToId ?? "");
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // The post carries no Authorization header. The Bot Framework's client attaches a
                // bearer token from the bot's app credentials.
                client.UploadString(uri, JsonConvert.SerializeObject(activity));
            }
        }
    }

    /// <summary>
    /// User data kept in memory for the life of the process, per channel and user. The dialogs'
    /// UserData and the state client read and write the same entries.
    /// </summary>
    public static class UserDataStore
    {
        static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, object>> _users =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>();

        public static ConcurrentDictionary<string, object> For(string channelId, string userId)
        {
            return _users.GetOrAdd(channelId + ":" + userId, _ => new ConcurrentDictionary<string, object>());
        }
    }

    public class BotData
    {
        internal readonly ConcurrentDictionary<string, object> Data;

        internal BotData(ConcurrentDictionary<string, object> data)
        {
            Data = data;
        }

        public T GetProperty<T>(string property)
        {
            // A value comes back only if it is already stored as a T, otherwise default(T). The
            // Bot Framework's BotData keeps JSON and converts it to T.
            new Builder.Dialogs.BotDataBag(Data).TryGetValue(property, out T value);
            return value;
        }

        public void SetProperty<T>(string property, T value)
        {
            Data[property] = value;
        }
    }

    public class BotState
    {
        public BotData GetUserData(string channelId, string userId)
        {
            return new BotData(new ConcurrentDictionary<string, object>(UserDataStore.For(channelId, userId)));
        }

        public Task SetUserDataAsync(string channelId, string userId, BotData botData)
        {
            var store = UserDataStore.For(channelId, userId);
            // Entries are merged into the store; none is removed and no ETag is checked. The Bot
            // Framework state service stores the posted bag whole and can reject a stale ETag.
            foreach (var entry in botData.Data)
                store[entry.Key] = entry.Value;
            return Task.CompletedTask;
        }
    }

    public class StateClient
    {
        public BotState BotState { get; } = new BotState();
    }

    /// <summary>
    /// Plain stand-in for the Bot Framework sign-in: with an empty MicrosoftAppId (local use) every
    /// request passes; with an app id set, none does, since no token can be checked here.
    /// </summary>
    public class BotAuthentication : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["MicrosoftAppId"]))
                actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized);
        }
    }
}
