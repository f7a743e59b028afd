using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenleNo.Helpers;

namespace ZenleNo.Tests
{
    [Collection("bot")]
    public class ConversationTests
    {
        readonly BotFixture _bot;

        public ConversationTests(BotFixture bot)
        {
            _bot = bot;
        }

        [Fact]
        public async Task System_activities_welcome_only_the_bot_joining()
        {
            // Each activity has its own conversation id, so the replies to each can be checked
            // apart.
            var join = BotFixture.Activity("conversationUpdate", "join-bot", "anna");
            // Only the bot's own arrival gets the welcome; a user joining, typing and a member
            // leaving get no reply at all.
            join["membersAdded"] = new JArray(new JObject { ["id"] = "bot", ["name"] = "EPSChatBot" });
            var other = BotFixture.Activity("conversationUpdate", "join-user", "anna");
            other["membersAdded"] = new JArray(new JObject { ["id"] = "anna", ["name"] = "Anna" });
            var typing = BotFixture.Activity("typing", "typing", "anna");
            var left = BotFixture.Activity("conversationUpdate", "left", "anna");
            left["membersRemoved"] = new JArray(new JObject { ["id"] = "anna", ["name"] = "Anna" });

            Assert.Equal(HttpStatusCode.OK, (await _bot.Post(join)).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await _bot.Post(other)).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await _bot.Post(typing)).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await _bot.Post(left)).StatusCode);

            Assert.Equal("Welcome! I am the ePS Chatbot. Say Hi to start the conversation", (string)BotFixture.Replies("join-bot").Single()["text"]);
            Assert.Empty(BotFixture.Replies("join-user"));
            Assert.Empty(BotFixture.Replies("typing"));
            Assert.Empty(BotFixture.Replies("left"));
        }

        [Fact]
        public async Task Welcome_keywords_answer_in_the_same_conversation_again()
        {
            var chat = new Chat(_bot, "anna");
            Assert.Equal(ChatResponses.WelcomeEPS, await chat.Say("eps"));
            // A second welcome keyword in the same conversation is answered again with the same
            // text.
            Assert.Equal(ChatResponses.WelcomeEPS, await chat.Say("ePS Support"));
        }

        [Fact]
        public async Task Greeting_names_the_user_and_offers_four_buttons()
        {
            // "hi" matches Greetings with score 1/1, and the greeting comes back as one reply with
            // one card attachment.
            var card = (await new Chat(_bot, "anna").Send("hi")).Single()["attachments"].Single()["content"];

            var texts = card.SelectTokens("$..text").Select(t => (string)t).ToList();
            Assert.Equal(new[] { "Hi Anna Berger", ChatResponses.SelectOption }, texts);
            // The trailing spaces of "ePS Access   " belong to the button's Type and must be sent
            // back the same way.
            Assert.Equal(new[] { "Find Order", "Reminder Mail", "ePS Access   ", "Order Document" }, card["actions"].Select(a => (string)a["data"]["Type"]));

            var unnamed = BotFixture.Activity("message", "no-sender-id", "anna");
            // Without a from id the user cannot be looked up, and the greeting keeps only "Hi ".
            unnamed["from"] = new JObject { ["name"] = "Anna" };
            unnamed["text"] = "hi";
            Assert.Equal(HttpStatusCode.OK, (await _bot.Post(unnamed)).StatusCode);
            Assert.Equal("Hi ", (string)BotFixture.Replies("no-sender-id").Single().SelectToken("$..items[0].text"));
        }

        [Fact]
        public async Task Without_LUIS_the_exception_text_is_posted_once_and_the_next_message_is_answered()
        {
            var chat = new Chat(_bot, "dan");
            // With the listener closed, the LUIS call fails; the finally restarts it even when the
            // assertion fails, so later tests still have their services.
            _bot.StopServices();
            try
            {
                Assert.Equal(ChatResponses.Exception, await chat.Say("hi"));
            }
            finally
            {
                _bot.StartServices();
            }
            // The next message in the same conversation is answered normally, so the failure did
            // not leave the dialog stuck.
            Assert.Equal("Hi Dan Eng", (string)(await chat.Send("hi")).Single().SelectToken("$..items[0].text"));
        }

        [Fact]
        public async Task Bot_features_show_the_EPS_card_with_the_order_card()
        {
            // "what can you do" is four words, all of the BotFeatures phrase, so that intent
            // scores 4/4 = 1.0.
            var card = (await new Chat(_bot, "anna").Send("what can you do")).Single()["attachments"].Single()["content"];

            Assert.Equal(ChatResponses.EPSHelp, (string)card["body"][0]["text"]);
            // The third action has no data because it opens the nested order card checked next.
            Assert.Equal(new[] { "Buyer Access", "How can i", null, "Reminder" }, card["actions"].Select(a => (string)a["data"]?["Type"]));
            Assert.Equal(new[] { "Order", "Order copy" }, card["actions"][2]["card"]["actions"].Select(a => (string)a["data"]["Type"]));
        }

        [Fact]
        public async Task Thank_you_and_text_not_understood()
        {
            var chat = new Chat(_bot, "anna");
            Assert.Equal(ChatResponses.HappyToHelp, await chat.Say("thank you"));
            Assert.Equal(ChatResponses.NoneIntentMessage, await chat.Say("qwerty zxcv"));
        }

        [Fact]
        public async Task Access_choice_gives_the_instructions_and_retries_other_answers()
        {
            var chat = new Chat(_bot, "anna");
            var choice = ChatResponses.Intent_Select + "\n\nBuyer Portal Access\n\nSupplier Portal Access";
            // Of the four words, "eps access" scores 2/4 = 0.5, ahead of "access" at 1/4, so ePS
            // Access is the top intent.
            Assert.Equal(choice, await chat.Say("I need ePS access"));
            // An answer that is neither choice gets the retry prefix and the option prompt, with
            // the choices after it.
            Assert.StartsWith(ChatResponses.DidNotUnderstand_1 + ChatResponses.SelectOption, await chat.Say("maybe"));
            Assert.Equal(ChatResponses.SupplierAccessInst, await chat.Say("supplier portal access"));
            // A null text with a button Type starts the access choice again in the same
            // conversation.
            Assert.Equal(choice, await chat.Say(null, "Buyer Access"));
            Assert.Equal(ChatResponses.BuyerAccessInst, await chat.Say("Buyer Portal Access"));
        }

        [Theory]
        [InlineData("Find Order", "Check details of an order")]
        [InlineData("Reminder Mail", "Reminder Email Status")]
        [InlineData("ePS Access   ", "Buyer Portal Access")]
        [InlineData("Order Document", "order document once sent")]
        [InlineData("Reminder", "Stop Reminder Mails")]
        [InlineData("Order", "Find all my orders")]
        [InlineData("Order copy", "order document once sent")]
        public async Task Card_buttons_land_on_their_intents(string buttonType, string expected)
        {
            // Contains is used because a button can bring more than one reply, all joined into one
            // string.
            Assert.Contains(expected, await new Chat(_bot, "anna").Say(null, buttonType));
        }
    }
}
