/*
 * Walks the order dialogs (status, find, reminder status, stopping reminders and mailing a
 * document) against the orders seeded by the fixture. Which user chats decides the section, and
 * with it which orders the bot finds. Each test opens new Chat objects, so a dialog starts fresh
 * unless a test keeps one chat on purpose to check what one dialog leaves for the next.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZenleNo.Helpers;

namespace ZenleNo.Tests
{
    [Collection("bot")]
    public class OrderTests
    {
        /// <summary>
        /// Prefix of every order details reply, compared together with the status texts that follow
        /// it.
        /// </summary>
        const string Details = "**Your order details are:** \n\n";
        readonly BotFixture _bot;

        public OrderTests(BotFixture bot)
        {
            _bot = bot;
        }

        [Fact]
        public async Task Order_status_of_an_order_of_the_section_and_of_another_section()
        {
            var chat = new Chat(_bot, "ben");
            Assert.Equal(ChatResponses.Intent_OrderStatusReq, await chat.Say("order status"));
            // ben is in section S1 like anna, so anna's M101010 is found for him.
            Assert.Equal(Details + ChatResponses.BuyerStatusText + "New " + ChatResponses.SupplierStatusText + "New", await chat.Say("M101010/001"));

            chat = new Chat(_bot, "ben");
            await chat.Say("order status");
            // M303030 is seeded for cara in section S2, so ben in S1 gets not found.
            Assert.Equal(ChatResponses.NotFoundOrder, await chat.Say("M303030/002"));

            // after an order the reminder status did not find, the status is given as such
            await chat.Say("reminder mail");
            await chat.Say("Reminder Email Status");
            Assert.Equal(ChatResponses.NotFoundOrder, await chat.Say("M303030/002"));
            await chat.Say("order status");
            Assert.Equal(Details + ChatResponses.BuyerStatusText + "New " + ChatResponses.SupplierStatusText + "New", await chat.Say("M101010/001"));
        }

        [Fact]
        public async Task Find_order_details_and_the_orders_of_the_last_six_months()
        {
            var chat = new Chat(_bot, "anna");
            await chat.Say("find order");
            Assert.Equal(ChatResponses.Intent_OrderRequest, await chat.Say("Check details of an order"));
            Assert.Equal("M202020/001" + ChatResponses.OrderFound + Details + ChatResponses.BuyerStatusText + "New " + ChatResponses.SupplierStatusText + "Answered ",
                await chat.Say("M202020/001"));

            await chat.Say("find order");
            // Of the S1 orders, only M101010 (10 days old) and M202020 (20 days) fall within six
            // months; anna's M404040 at 200 days is left out, which gives the count 2.
            Assert.Equal("2 " + ChatResponses.UserOrderCountText + ChatResponses.UserOrdersText + "\r\n\r\n\r\nM101010/001\r\n\r\n\r\nM202020/001\r\n\r\n\r\n" + ChatResponses.ContactSupport,
                await chat.Say("Find all my orders"));
        }

        [Theory]
        [InlineData("dan", "UserNoOrders")]
        [InlineData("eva", "UserNoOrders1")]
        public async Task Find_all_orders_without_recent_orders(string user, string response)
        {
            var chat = new Chat(_bot, user);
            await chat.Say("find order");
            // The constant is read by its field name so the InlineData can name which response
            // each user gets.
            Assert.Equal(typeof(ChatResponses).GetField(response).GetValue(null), await chat.Say("Find all my orders"));
        }

        [Fact]
        public async Task Reminder_status_shows_unanswered_orders_and_tells_answered_ones()
        {
            var chat = new Chat(_bot, "anna");
            Assert.Equal(ChatResponses.Intent_Select + "\n\nReminder Email Status\n\nStop Reminder Mails", await chat.Say("reminder mail"));
            Assert.Equal(ChatResponses.Intent_ReminderReq, await chat.Say("Reminder Email Status"));
            Assert.Equal(Details + ChatResponses.OrderNumber + "M101010/001" + ChatResponses.SupplierStatusText + "New " + ChatResponses.BuyerStatusText + "New "
                + ChatResponses.OrderDetailsFooterText, await chat.Say("M101010/001"));

            await chat.Say("reminder mail");
            await chat.Say("Reminder Email Status");
            Assert.Equal(Details + ChatResponses.OrderNumber + "M202020/001" + ChatResponses.BuyerStatusText + "New " + ChatResponses.SupplierStatusText + "Answered "
                + ChatResponses.OrderDetailsFooterText, await chat.Say("M202020/001"));

            chat = new Chat(_bot, "cara");
            await chat.Say("reminder mail");
            await chat.Say("Reminder Email Status");
            // cara's M303030 is already answered, so instead of details the reply gives the number
            // with spaces around the slash.
            Assert.Equal("M303030 / 002 " + ChatResponses.OrderAnswered, await chat.Say("M303030/002"));
        }

        [Fact]
        public async Task Stop_reminder_mails_of_an_order_and_of_an_unknown_order()
        {
            // A fresh order dated today for cara, whose ReminderMail flag the test then watches.
            _bot.Sql("INSERT INTO Orders VALUES ('M606060', '001', date('now'), 1, 1, 'cara', 1)");
            var chat = new Chat(_bot, "cara");
            await chat.Say("reminder mail");
            Assert.Equal(ChatResponses.Intent_OrderRequestRem, await chat.Say("Stop Reminder Mails"));
            // A number without "/001" is rejected, and the form stays at the prompt, so the next
            // message is still taken as an order number.
            Assert.Equal(ChatResponses.IncorrectFormat, await chat.Say("M606060"));
            Assert.Equal(ChatResponses.ReminderDetailsText + "M606060/001" + ChatResponses.ReminderDetails, await chat.Say("M606060/001"));
            // The flag is read straight from the database to prove the bot cleared it.
            Assert.Equal(0L, _bot.Sql("SELECT ReminderMail FROM Orders WHERE OrderNo = 'M606060'"));

            await chat.Say("reminder mail");
            await chat.Say("Stop Reminder Mails");
            // M101010 is anna's, in S1, so cara in S2 cannot stop it, and its flag stays 1.
            Assert.Equal(ChatResponses.NotFoundOrder, await chat.Say("M101010/001"));
            Assert.Equal(1L, _bot.Sql("SELECT ReminderMail FROM Orders WHERE OrderNo = 'M101010'"));
        }

        [Fact]
        public async Task Order_document_is_mailed_to_the_user()
        {
            var chat = new Chat(_bot, "anna");
            Assert.Equal(ChatResponses.OrderDocumentIntent_Assurance + ChatResponses.Intent_OrderRequest, await chat.Say("order document"));
            Assert.Equal(ChatResponses.OrderDocumentSent + "M101010/001" + ChatResponses.OrderDocConfirm, await chat.Say("M101010/001"));

            // Single also proves this is the only mail delivered during the run, so no other test
            // may send one.
            var mail = File.ReadAllText(Directory.GetFiles(Path.Combine(_bot.Folder, "mail", "new")).Single());
            Assert.Contains("To: anna@company.example", mail);
            Assert.Contains("Order No.: M101010/001", mail);
        }

        [Fact]
        public async Task Order_number_without_slash_or_in_a_wrong_format_is_asked_again()
        {
            var chat = new Chat(_bot, "anna");
            await chat.Say("order status");
            Assert.Equal(ChatResponses.IncorrectFormat, await chat.Say("M101010"));
            // The text has a slash but not the order number shape, which gives a different error
            // from a missing slash.
            Assert.Equal(ChatResponses.OrderNoError, await chat.Say("AB1234/1"));
            // A button pressed while an order number is awaited is not taken as a new intent; the
            // number is asked for again.
            Assert.Equal(ChatResponses.IncorrectFormat, await chat.Say(null, "Find Order"));
            Assert.StartsWith(Details, await chat.Say("M101010/001"));
        }
    }
}
