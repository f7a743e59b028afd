/*
 * Detects the language of incoming text, stores it as the user's language code and returns English
 * text. It translates only when the detected code, lowercased, is not "en". Each call creates a
 * new Translator. Because Translator.Token belongs to the instance, every call here starts without
 * a token and fetches one.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Bot.Connector;
using ZenleNo.Helpers;
using Microsoft.Bot.Builder.Dialogs;

namespace ZenleNo.Translator
{
    /// <summary>
    /// Translation Handler
    /// </summary>
    public static class TranslationHandler
    {
        /// <summary>
        /// Has no catch: Translator errors already arrive as BotException, and failures from the
        /// state client propagate as they are.
        /// </summary>
        public static async Task<string> DetectAndTranslate(Activity activity)
        {
            var inputLanguageCode = await DoLanguageDetection(activity.Text);
            // The code is stored before any translation, so it is kept even if the translation
            // call then fails.
            await StateHelper.SetUserLanguageCode(activity, inputLanguageCode);

            if (inputLanguageCode.ToLower() != "en")
            {
                return await DoTranslation(activity.Text, inputLanguageCode, "en");
            }

            return activity.Text;
        }

        public static async Task<string> DetectAndTranslate(IDialogContext context, string message)
        {
            try
            {
                //detect langauge
                var inputLanguageCode = await DoLanguageDetection(message);
                StateHelper.SetUserLanguageCode(context, inputLanguageCode);

                if (inputLanguageCode.ToLower() != "en")
                {
                    return await DoTranslation(message, inputLanguageCode, "en");
                }

                return message;
            }
            catch (BotException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new BotException(ChatResponses.Exception, ex);
            }

        }

        public static async Task<string> DoTranslation(string inputText, string inputLocale, string outputLocale)
        {
            var translator = new Translator();
            return await translator.Translate(inputText, inputLocale, outputLocale);
        }

        private static async Task<string> DoLanguageDetection(string input)
        {
            var translator = new Translator();
            return await translator.Detect(input);
        }
    }
}
