/*
 * Reads and writes per-user values in two ways. With a raw Activity it goes through the
 * connector's state client: it loads the user's whole data bag, changes one property and writes
 * the bag back. Inside dialogs it uses IDialogContext.UserData directly. The user's language lives
 * under the key "LanguageCode" for both paths. Getters use TryGetValue, so a missing entry comes
 * back as null or false instead of throwing.
 */
using Microsoft.Bot.Builder.Dialogs;
using Microsoft.Bot.Connector;
using System;
using System.Threading.Tasks;

namespace ZenleNo.Helpers
{
    public static class StateHelper
    {
        public static async Task SetUserLanguageCode(Activity activity, string languageCode)
        {
            try
            {
                //connector and botstate clients
                var connector = activity.GetStateClient();
                // Loads a copy of the user's entire data bag. The property set next exists only in
                // this copy until SetUserDataAsync writes it back.
                var userData = connector.BotState.GetUserData(activity.ChannelId, activity.From.Id);

                userData.SetProperty("LanguageCode", languageCode);
                // Writes the whole bag back, so this overload is async and makes a round trip to
                // the state service.
                await connector.BotState.SetUserDataAsync(activity.ChannelId, activity.From.Id, userData);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Dialog-side counterpart: the value goes into the context's UserData with no explicit
        /// save call here.
        /// </summary>
        public static void SetUserLanguageCode(IDialogContext context, string languageCode)
        {
            try
            {
                context.UserData.SetValue("LanguageCode", languageCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static void SetUserDataString(IDialogContext context, string key, string value)
        {
            try
            {
                context.UserData.SetValue(key, value);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Declared with "this", so callers can write context.SetUserDataBoolean(key, value).
        /// SetUserDataString above has no such form.
        /// </summary>
        public static void SetUserDataBoolean(this IDialogContext context, string key, bool value)
        {
            try
            {
                context.UserData.SetValue(key, value);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static string GetUserLanguageCode(Activity activity)
        {
            try
            {
                //connector and botstate clients
                var connector = activity.GetStateClient();
                var userData = connector.BotState.GetUserData(activity.ChannelId, activity.From.Id);

                // Reads from a fresh copy of the bag, so it sees only what was last written back
                // to the state service.
                return userData.GetProperty<string>("LanguageCode");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static string GetUserLanguageCode(IDialogContext context)
        {
            try
            {
                // When the key is missing, TryGetValue leaves value at its default, so callers
                // receive null rather than an exception.
                context.UserData.TryGetValue("LanguageCode", out string value);
                return value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static string GetUserDataString(this IDialogContext context, string key)
        {
            try
            {
                context.UserData.TryGetValue(key, out string value);
                return value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static bool GetUserDataBoolean(this IDialogContext context, string key)
        {
            try
            {
                // A missing key yields false, so an unset flag reads the same as one stored as
                // false.
                context.UserData.TryGetValue(key, out bool value);
                return value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
