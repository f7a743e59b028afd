using System.Linq;
using System.Threading.Tasks;
using StandIn;
using Xunit;
using ZenleNo.Helpers;

namespace ZenleNo.Tests
{
    [Collection("bot")]
    public class TicketTests
    {
        const string Summary = "Please enter a small summary of the issue";
        const string Description = "Please describe the issue in detail";
        const string Impact = "Please select an appropriate impact for the issue. \n\nHigh\n\nMedium\n\nLow";
        readonly BotFixture _bot;

        public TicketTests(BotFixture bot)
        {
            _bot = bot;
        }

        /// <summary>
        /// Locked because listener threads add incidents concurrently.
        /// </summary>
        int Incidents()
        {
            lock (StandInServer.Incidents)
                return StandInServer.Incidents.Count;
        }

        [Fact]
        public async Task Ticket_form_raises_incidents_with_impact_and_urgency_codes()
        {
            var chat = new Chat(_bot, "anna");
            // The first message brings two replies, the introduction and the summary prompt, which
            // the "|" join lets the test split.
            var start = (await chat.Say("raise a ticket")).Split('|');
            Assert.StartsWith("Please answer all the questions to raise a Snow ticket", start[0]);
            Assert.Equal(Summary, start[1]);
            Assert.Equal(Description, await chat.Say("Portal down"));
            Assert.Equal(Impact, await chat.Say("The portal answers 503"));
            Assert.Equal("Please select an appropriate urgency for resolution of the issue. \n\nHigh\n\nMedium\n\nLow", await chat.Say("medium"));
            var first = await chat.Say("high");

            // Tests run one at a time, so the last incident is the one this form just raised.
            var incident = StandInServer.Incidents.Last();
            Assert.Equal($"Incident {incident["number"]} created successfully", first);
            // Medium and high arrive as the codes 2 and 1, read back as longs from the JSON.
            Assert.Equal(new object[] { "anna", "Portal down", "The portal answers 503", 2L, 1L },
                new[] { "caller_id", "short_description", "description", "impact", "urgency" }.Select(key => incident[key].ToObject<object>()));

            // "open a ticket" still reaches Ticket, since "ticket" scores 1/3 and no other phrase
            // occurs.
            await chat.Say("open a ticket");
            await chat.Say("Slow search");
            await chat.Say("Search takes a minute");
            await chat.Say("low");
            var number = int.Parse(((string)incident["number"]).Substring(3));
            Assert.Equal($"Incident INC{number + 1:D7} created successfully", await chat.Say("LOW"));
        }

        [Fact]
        public async Task Ticket_form_goes_back_resets_and_asks_again_for_no_choice()
        {
            var chat = new Chat(_bot, "anna");
            await chat.Say("raise a ticket");
            await chat.Say("Portal down");
            await chat.Say("The portal answers 503");
            // "very" is not a choice, so impact is asked again; "back" then steps to the
            // description, and "reset" to the summary.
            Assert.Equal(Impact, await chat.Say("very"));
            Assert.Equal(Description, await chat.Say("back"));
            Assert.Equal(Impact, await chat.Say("It answers 503"));
            Assert.Equal(Summary, await chat.Say("reset"));
        }

        [Fact]
        public async Task Quitting_the_ticket_form_raises_no_incident()
        {
            var chat = new Chat(_bot, "anna");
            await chat.Say("raise a ticket");
            await chat.Say("Portal down");
            var before = Incidents();
            // Quitting at the description cancels the form, and the next message goes through
            // normal intent handling again.
            Assert.Equal("You quit on Description -- Snow Incident creation has been cancelled", await chat.Say("quit"));
            Assert.Equal(before, Incidents());
            Assert.Equal(ChatResponses.HappyToHelp, await chat.Say("thank you"));
        }
    }
}
