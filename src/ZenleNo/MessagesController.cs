/*
 * Entry point for every Bot Framework activity posted to api/Messages. Message activities go to
 * Conversation.SendAsync, which restores the conversation's dialog stack or starts one from the
 * LUISDialog factory. Every other activity type goes to HandleSystemMessage, which acts only on
 * conversation updates. The request always ends with 200 OK.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Microsoft.Bot.Builder.Dialogs;
using Microsoft.Bot.Builder.Dialogs.Internals;
using Microsoft.Bot.Connector;
using System.Linq;
using ZenleNo.Dialogs;
using ZenleNo.Helpers;
using ZenleNo.Translator;
using Microsoft.Bot.Builder.Scorables;

namespace ZenleNo
{
    /// <summary>
    /// Rejects requests that do not carry valid Bot Framework credentials before Post runs.
    /// </summary>
    [BotAuthentication]
    public class MessagesController : ApiController
    {
        /// <summary> 
        /// POST: api/Messages 
        /// Receive a message from a user and reply to it 
        /// </summary> 
        public async Task<HttpResponseMessage> Post([FromBody]Activity activity)
        {
            if (activity.Type == ActivityTypes.Message)
            {
                // The factory lambda is used only when the conversation has no dialog stack yet.
                // Later messages resume whatever dialog is active.
                await Conversation.SendAsync(activity, () => new LUISDialog());
            }
            else
            {
                // The returned activity is discarded, so only replies that HandleSystemMessage
                // sends itself reach the user.
                HandleSystemMessage(activity);
            }
            // Sent for every activity type, including ones handled by no branch.
            return Request.CreateResponse(HttpStatusCode.OK);
        }

        private Activity HandleSystemMessage(Activity message)
        {
            if (message.Type == ActivityTypes.DeleteUserData)
            {
                // Implement user deletion here 
                // If we handle user deletion, return a real message 
            }
            else if (message.Type == ActivityTypes.ConversationUpdate)
            {
                var update = message.AsConversationUpdateActivity();
                // The lifetime scope is built from this activity, so the resolved IConnectorClient
                // replies through the activity's own service endpoint.
                using (var scope = DialogModule.BeginLifetimeScope(Conversation.Container, message))
                {
                    var client = scope.Resolve<IConnectorClient>();
                    // "?.Any() == true" treats a null MembersAdded list the same as an empty one.
                    if (update.MembersAdded?.Any() == true)
                    {
                        var reply = message.CreateReply();
                        // Checks only the first added member. ToUpper makes the name match in any
                        // letter case, and a null name compares as null, so no greeting is sent.
                        if (message.MembersAdded[0].Name?.ToUpper() == "EPSCHATBOT")
                        {
                            reply.Text = "Welcome! I am the ePS Chatbot. Say Hi to start the conversation";
                            // Sends the reply synchronously, before Post returns its 200 response.
                            client.Conversations.ReplyToActivity(reply);
                        }
                    }
                }
            }
            else if (message.Type == ActivityTypes.ContactRelationUpdate)
            {
                // Handle add/remove from contact lists 
            }
            else if (message.Type == ActivityTypes.Typing)
            {
                // Handle knowing tha the user is typing 
            }
            else if (message.Type == ActivityTypes.Ping)
            {
            }

            return message;
        }
    }
}
