/*
 * Extension methods that move reply text between English and the language code stored for the
 * user. The dialog-context ToUserLocale reads the code but returns the text unchanged. The
 * Activity version translates only when the code is not exactly "en". Both ToEnglishLocale
 * overloads always call the translation service, even when the stored code is already "en".
 */
using System.Threading.Tasks;

using Microsoft.Bot.Builder.Dialogs;
using Microsoft.Bot.Connector;
using ZenleNo.Helpers;
using ZenleNo.Translator;

namespace ZenleNo
{
    public static class StringExtensions
    {
        public static async Task<string> ToUserLocale(this string text, IDialogContext context)
        {
            var userLanguageCode = StateHelper.GetUserLanguageCode(context);

            return text;
        }

        public static async Task<string> ToUserLocale(this string text, Activity activity)
        {
            var userLanguageCode = StateHelper.GetUserLanguageCode(activity);

            // The comparison is case-sensitive, unlike the ToLower check in TranslationHandler, so
            // a stored "EN" would still be sent for translation.
            if (userLanguageCode != "en")
            {
                text = await TranslationHandler.DoTranslation(text, "en", userLanguageCode);
            }
            return text;
        }

        public static async Task<string> ToEnglishLocale(this string text, IDialogContext context)
        {
            var userLanguageCode = StateHelper.GetUserLanguageCode(context);

            return await TranslationHandler.DoTranslation(text, userLanguageCode, "en");
        }

        public static async Task<string> ToEnglishLocale(this string text, Activity activity)
        {
            var userLanguageCode = StateHelper.GetUserLanguageCode(activity);

            return await TranslationHandler.DoTranslation(text, userLanguageCode, "en");
        }
    }
}
