/*
 * Tests language detection, translation into English, and translation of replies back into the
 * user's language, all against services from the shared "bot" fixture. Detection saves a language
 * code per user, which later reply translation reads. One test stops the services to check the
 * error messages, then starts them again.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Bot.Connector;
using Xunit;
using ZenleNo.Helpers;
using ZenleNo.Translator;

namespace ZenleNo.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection one at a time, so stopping the services in one test
    /// cannot break another test mid-run.
    /// </summary>
    [Collection("bot")]
    public class TranslationTests
    {
        readonly BotFixture _bot;

        public TranslationTests(BotFixture bot)
        {
            _bot = bot;
        }

        /// <summary>
        /// Each test passes a fresh Guid as the user id, so a language code saved for one test's
        /// user is never read by another test.
        /// </summary>
        static Activity From(string user, string text) => new Activity { ChannelId = "test", From = new ChannelAccount { Id = user }, Text = text };

        [Fact]
        public async Task German_text_is_translated_and_replies_go_back_in_German()
        {
            var activity = From(Guid.NewGuid().ToString(), "Hallo, wo ist meine Bestellung?");

            Assert.Equal("hello, where is my order?", await TranslationHandler.DetectAndTranslate(activity));
            Assert.Equal("de", StateHelper.GetUserLanguageCode(activity));
            // This only returns German because the detection call above saved "de" for this same
            // user.
            Assert.Equal("danke bestellung", await "thanks order".ToUserLocale(activity));
        }

        [Fact]
        public async Task English_text_comes_back_untouched()
        {
            var activity = From(Guid.NewGuid().ToString(), "Where is my order?");

            Assert.Equal("Where is my order?", await TranslationHandler.DetectAndTranslate(activity));
            Assert.Equal("en", StateHelper.GetUserLanguageCode(activity));
        }

        [Fact]
        public async Task A_language_code_that_cannot_be_saved_fails_the_detection()
        {
            // This activity has no From account, so the detection step that saves the user's
            // language code has no user to save it for.
            await Assert.ThrowsAsync<NullReferenceException>(() => TranslationHandler.DetectAndTranslate(new Activity { ChannelId = "test", Text = "Hallo" }));
        }

        [Fact]
        public async Task Without_the_translator_detection_and_translation_fail_with_their_texts()
        {
            _bot.StopServices();
            try
            {
                // A null activity is allowed here because the text is passed on its own.
                var detect = await Assert.ThrowsAsync<BotException>(() => TranslationHandler.DetectAndTranslate(null, "hallo"));
                Assert.Equal(string.Format(ChatResponses.DetectException, "hallo"), detect.Message);
                var translate = await Assert.ThrowsAsync<BotException>(() => TranslationHandler.DoTranslation("hallo", "de", "en"));
                Assert.Equal(string.Format(ChatResponses.TranslateException, "hallo", "de", "en"), translate.Message);
            }
            finally
            {
                // This runs even when an assertion fails, so later tests in the collection still
                // get working services.
                _bot.StartServices();
            }
        }
    }
}
