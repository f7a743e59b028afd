/*
 * Routes each incoming bot message to a handler, using either the Type field of a card button or
 * the typed text as the utterance, and lets a LUIS HTTP query choose the intent. Handlers that
 * need more input register the next step with context.Wait or a prompt dialog. Boolean flags in
 * per-user data record which lookup is in progress: OrderReceivedAsync reads them to choose a
 * service call, and ProcessRequest reads them to shape the reply. The order number and amendment
 * are parsed from "number/amendment" input and kept in instance fields between turns. Routing
 * failures set an Error flag and fall back to the greeting card, which reports the error once and
 * clears the flag.
 */
using Autofac;
using AdaptiveCards;
using Microsoft.Bot.Builder.Dialogs;
using Microsoft.Bot.Connector;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ZenleNo.Helpers;
using Common.Utilities.Entities;
using System.Net.Mail;
using Microsoft.Bot.Builder.FormFlow;
using Common.Utilities;
using OrderDomain.Services.DomainLayer;
using BOt.JSONUtils;

namespace ZenleNo.Dialogs
{
    /// <summary>
    /// Bot Builder persists the dialog between messages, which is why the class is marked
    /// serializable; the fields below travel with it from turn to turn.
    /// </summary>
    [Serializable]
    public class LUISDialog : IDialog<object>
    {
        /// <summary>
        /// The constructor creates these service objects once. They handle order lookups, document
        /// lookups, supplier order lists, stopping reminders and creating incidents.
        /// </summary>
        readonly FindOrderService _order;
        readonly FindOrderDocService _orderdoc;
        readonly SupplierAccessService _allorder;
        readonly RemindermailService _reminder;
        readonly SnowIncidentService _snow;
        UserLoginDO userlogin = new UserLoginDO();
        /// <summary>
        /// Set in StartAsync from the sender id and passed as the user key to every service call.
        /// </summary>
        string userId = string.Empty;
        /// <summary>
        /// Filled by CheckOrderReceivedValues or CheckStopReminderValues and read on the same turn
        /// by FindOrder, FindOrderDoc and StopReminderAsync. Between parses they keep the last
        /// values, including rejected ones.
        /// </summary>
        string orderNo = string.Empty;
        string amendment = string.Empty;

        /// <summary>
        /// Clears every mode flag so a restarted conversation does not inherit a half-finished
        /// lookup. It leaves the Error flag alone, so an error notice still pending for Respond
        /// survives a restart.
        /// </summary>
        public static void ResetFlags(IDialogContext context)
        {
            context.SetUserDataBoolean(BotStateKeys.OrderStatus, false);
            context.SetUserDataBoolean(BotStateKeys.Reminder, false);
            context.SetUserDataBoolean(BotStateKeys.FindOrder, false);
            context.SetUserDataBoolean(BotStateKeys.BuyerAccess, false);
            context.SetUserDataBoolean(BotStateKeys.FindAllOrders, false);
            context.SetUserDataBoolean(BotStateKeys.OrderOK, false);
            context.SetUserDataBoolean(BotStateKeys.SupplierAccess, false);
            context.SetUserDataBoolean(BotStateKeys.OrderDocument, false);
        }

        /// <summary>
        /// Every dialog instance gets its own set of service objects.
        /// </summary>
        public LUISDialog()
        {
            _order = new FindOrderService();
            _orderdoc = new FindOrderDocService();
            _allorder = new SupplierAccessService();
            _reminder = new RemindermailService();
            _snow = new SnowIncidentService();
        }

        /// <summary>
        /// Entry point of the dialog, also re-entered from error handlers and the EPS keyword
        /// branch to return to the top.
        /// </summary>
        public async Task StartAsync(IDialogContext context)
        {
            try
            {
                // The wait is registered before anything that can throw, so the next message
                // reaches the main router even if reading the sender id fails below.
                context.Wait(MessageReceivedAsync);
                ResetFlags(context);

                // If From or Id is null, Trim throws and the catch below swallows it, so userId
                // keeps its previous value.
                userId = context.Activity.From.Id.Trim();
            }
            catch (Exception)
            {
                // The wait is already registered, so a failure is not retried: the same work would
                // fail the same way again.
            }
        }

        /// <summary>
        /// Translates the answer to English before comparing, so a localized "Yes" still matches.
        /// Only the exact, case-sensitive string "Yes" redisplays the main card; any other answer
        /// does nothing.
        /// </summary>
        private async Task BooleanOption(IDialogContext context, IAwaitable<string> result)
        {
            var selection = await result;
            selection = await selection.ToEnglishLocale(context);

            if (selection == "Yes")
            {
                await Respond(context);
            }
            else
            {
            }
        }

        /// <summary>
        /// Only the exact value "EPS Support" posts the welcome text and restarts the dialog; other
        /// selections are ignored.
        /// </summary>
        private async Task ChoiceSelected(IDialogContext context, IAwaitable<string> result)
        {
            var selection = await result;

            if (selection == "EPS Support")
            {
                await context.PostAsync(await ChatResponses.WelcomeEPS.ToUserLocale(context));
                await StartAsync(context);
            }
        }

        /// <summary>
        /// Handles every message while the dialog sits at its top level.
        /// </summary>
        private async Task MessageReceivedAsync(IDialogContext context, IAwaitable<IMessageActivity> result)
        {
            try
            {
                var message = await result;
                // A card submit carries a JSON object in Value, and dynamic lets the code read its
                // Type property without a fixed class.
                dynamic value = message.Value;
                // A button press such as Find Order yields "Find Order". A typed message has no
                // Value and falls back to Text, and an empty activity becomes "". Trimming turns
                // the card value "ePS Access   " into "ePS Access".
                var submitType = ((string)(value?.Type?.ToString() ?? (message.Text ?? ""))).Trim();

                // These keywords are matched exactly and case-sensitively and skip LUIS. For
                // example, "EPS" is not listed and goes to LUIS instead.
                switch (submitType)
                {
                    case "ePS":
                    case "ePS Support":
                    case "eps":
                    case "epssupport":
                    case "ePSSupport":
                        await context.PostAsync(await ChatResponses.WelcomeEPS.ToUserLocale(context));
                        await StartAsync(context);
                        break;
                    default:
                        // Everything else, including most card button values, is sent to LUIS as
                        // an utterance.
                        await ProcessMessageFromLuis(context, submitType.Trim());
                        break;
                }
            }
            catch (Exception)
            {
                // Respond checks this flag, posts the generic error text once and clears it.
                context.SetUserDataBoolean(BotStateKeys.Error, true);
                await GreetingIntent(context);
            }
        }

        /// <summary>
        /// Builds the EPS help card: a localized heading and four localized actions with fixed
        /// English speech text. Three actions are submits whose Type values come back through
        /// MessageReceivedAsync. The fourth is a ShowCardAction that expands the nested order card
        /// in place without sending a message.
        /// </summary>
        private static async Task<Microsoft.Bot.Connector.Attachment> BuildEPSCard(IDialogContext context)
        {
            var card = new AdaptiveCard();

            card.Body = new List<CardElement>
            {
                new TextBlock()
                {
                    Text = await ChatResponses.EPSHelp.ToUserLocale(context),
                    Speak = "<s>I can help you with the below cases!</s>",
                    Weight = TextWeight.Bolder,
                    Size = TextSize.Large
                },
            };

            // "Buyer Access", "How can i" and "Reminder" match no keyword in MessageReceivedAsync,
            // so LUIS decides which intent they trigger.
            card.Actions = new List<ActionBase>()
            {                
                    new SubmitAction(){ Title = await ChatResponses.BuySupOption.ToUserLocale(context), Speak = "<s>Buyer Access</s>", DataJson = @"{ ""Type"": ""Buyer Access"" }"} ,
                                                new SubmitAction(){ Title = await ChatResponses.EPSTraining.ToUserLocale(context), Speak = "<s>EPS Training</s>", DataJson = @"{ ""Type"": ""How can i"" }"} ,
                                                    new ShowCardAction(){ Title = await ChatResponses.EPSOrderInfo.ToUserLocale(context), Speak = "<s>Order Status</s>", Card = await GetOrderCard(context) } ,
                                                        new SubmitAction(){ Title = await ChatResponses.EPSReminder.ToUserLocale(context), Speak = "<s>Reminder</s>", DataJson = @"{ ""Type"": ""Reminder"" }" }
            };

            // Wrapping the card with the Adaptive Card content type tells the channel to render it
            // as a card.
            var attachment = new Microsoft.Bot.Connector.Attachment()
            {
                ContentType = AdaptiveCard.ContentType,
                Content = card
            };

            return attachment;
        }

        /// <summary>
        /// Builds the nested order card shown by the EPS card. Its two submit values, "Order" and
        /// "Order copy", also go through LUIS.
        /// </summary>
        private static async Task<AdaptiveCard> GetOrderCard(IDialogContext context)
        {
            var card = new AdaptiveCard();

            card.Body = new List<CardElement>
            {
                new TextBlock()
                {
                    Text = await ChatResponses.EPSOrderChoiceText.ToUserLocale(context),
                    Speak = "<s>Below are the choices regarding orders !</s>",
                    Weight = TextWeight.Bolder,
                    Size = TextSize.Large
                },
            };

            card.Actions = new List<ActionBase>()
            {
                new SubmitAction(){ Title = await ChatResponses.FindOrder.ToUserLocale(context), Speak = "<s>Find Order</s>", DataJson = @"{ ""Type"": ""Order"" }"} ,
                    new SubmitAction(){ Title = await ChatResponses.OrderCopy.ToUserLocale(context), Speak = "<s>Order copy</s>", DataJson = @"{ ""Type"": ""Order copy"" }"}
            };

            return card;
        }

        /// <summary>
        /// Appends the message to the configured LUIS base URI, reads the top intent and dispatches
        /// to a handler. Each handler is responsible for registering the next wait. Any failure,
        /// including a failed LUIS call, sets the Error flag and shows the greeting card.
        /// </summary>
        private async Task ProcessMessageFromLuis(IDialogContext context, string message)
        {
            // URI initilized for LUIS
            string URI = Settings.GetLuisUri();

            try
            {
                // The message is percent-encoded and appended directly to the base URI. For
                // example, "Find Order" becomes "Find%20Order".
                URI = URI + Uri.EscapeDataString(message.Trim());

                // GetLuisResult is used to check which intent is fired based on user utterances
                var LUISResult = GetLuisResult(URI);

                // The intent name is compared exactly. A missing topScoringIntent throws here and
                // ends in the catch below.
                switch (LUISResult.topScoringIntent.intent)
                {
                    case "Greetings":
                        await GreetingIntent(context);
                        break;

                    case "Order Status":
                        await OrderStatusIntent(context);
                        break;

                    case "Reminder Mail":
                        await ReminderEmailIntent(context);
                        break;

                    case "None":
                        await NoneIntent(context);
                        break;

                    case "Thank You":
                        await ThankYouIntent(context);
                        break;

                    case "Find Order":
                        await FindOrderIntent(context);
                        break;

                    case "ePS Access":
                        await AccessIntent(context);
                        break;

                    case "Order Document":
                        await OrderCopyIntent(context);
                        break;

                    case "Ticket":
                        // PromptInStart makes the form ask its first question straight away
                        // instead of waiting for another message. context.Call pushes the form,
                        // and IncidentIntent resumes with the finished form or a cancellation.
                        var userForm = new BuildFormDelegate<IncidentForm>(new IncidentForm().BuildForm);
                        var form = FormDialog.FromForm(userForm, FormOptions.PromptInStart);

                        context.Call(form, IncidentIntent);
                        break;

                    case "BotFeatures":
                        // Posts the EPS card and waits, so a button press on it returns to
                        // MessageReceivedAsync.
                        var attachment = await BuildEPSCard(context);
                        var reply = context.MakeMessage();
                        reply.Attachments.Add(attachment);
                        await context.PostAsync(reply);

                        context.Wait(MessageReceivedAsync);
                        break;

                    // Intent names not listed above are treated like None.
                    default:
                        await NoneIntent(context);
                        break;
                }
            }

            catch (Exception)
            {                
                // Same fallback as in MessageReceivedAsync: set the flag, then let the greeting
                // card report it.
                context.SetUserDataBoolean(BotStateKeys.Error, true);
                await GreetingIntent(context);
            }
        }

        /// <summary>
        /// Makes a blocking GET to LUIS, reads the whole body and deserializes the JSON into a LUIS
        /// object. Any failure, including the WebException that GetResponse raises for an error
        /// status, is rethrown as a BotException carrying the URI.
        /// </summary>
        private LUIS GetLuisResult(string URI)
        {
            try
            {
                // URI that calls LUIS API
                HttpWebRequest hwr = (HttpWebRequest)WebRequest.Create(URI);
                // The proxy is applied only when settings enable it; otherwise the default proxy
                // of WebRequest is used.
                if (Settings.EnableProxy())
                    hwr.Proxy = Settings.GetProxy();
                hwr.Method = "GET";

                // Response from LUIS
                HttpWebResponse response = (HttpWebResponse)hwr.GetResponse();
                Encoding ec = System.Text.Encoding.ASCII;
                LUIS res;

                // Response stream from LUIS
                using (System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream(), ec))
                {
                    string result = sr.ReadToEnd();
                    res = Newtonsoft.Json.JsonConvert.DeserializeObject<BOt.JSONUtils.LUIS>(result);
                }

                return res;
            }

            catch (Exception ae)
            {
                // The URI is attached to the exception so the failing query can be identified.
                throw new BotException(ChatResponses.LuisException, ae, URI);
            }
        }

        /// <summary>
        /// Posts the fallback message and returns to the main router. If posting fails, an
        /// alternate message is tried and the dialog restarts.
        /// </summary>
        private async Task NoneIntent(IDialogContext context)
        {
            try
            {
                await context.PostAsync(await ChatResponses.NoneIntentMessage.ToUserLocale(context));
                context.Wait(MessageReceivedAsync);
            }
            catch (Exception)
            {
                await context.PostAsync(await ChatResponses.ExceptionNoneIntent.ToUserLocale(context));
                await StartAsync(context);
            }
        }

        /// <summary>
        /// Shows the main menu through Respond; any exception from the user lookup or card building
        /// posts an alternate message and restarts.
        /// </summary>
        private async Task GreetingIntent(IDialogContext context)
        {
            try
            {                
                await Respond(context);
            }
            catch (Exception)
            {
                await context.PostAsync(await ChatResponses.ExceptionNoneIntent.ToUserLocale(context));
                await StartAsync(context);
            }
        }

        /// <summary>
        /// Shows either the pending error notice or the main menu card, then waits on the main
        /// router in both cases.
        /// </summary>
        private async Task Respond(IDialogContext context)
        {
            // The lookup runs before the Error check, so it happens on both branches. Its NmHandlr
            // value is used in the greeting.
            var userinfo = _order.FindUserInfo(userId);
            
            // Error is set by the catch blocks in MessageReceivedAsync and ProcessMessageFromLuis;
            // clearing it here makes the notice appear only once.
            if (context.GetUserDataBoolean(BotStateKeys.Error))
            {
                // Unlike the other replies, this text is posted without locale conversion.
                await context.PostAsync(ChatResponses.Exception);
                context.SetUserDataBoolean(BotStateKeys.Error, false);
                context.Wait(MessageReceivedAsync);
            }
            else
            {
                AdaptiveCard card = new AdaptiveCard();
                card.Body = new List<CardElement>
            {
                new Container()
                {
                    Items = new List<CardElement>()
                    {
                        new ColumnSet()
                        {
                            Columns = new List<Column>()
                            {
                                new Column()
                                {
                                    Size = "Stretch",
                                    Items = new List<CardElement>()
                                    {
                                        new TextBlock()
                                        {
                                            // The greeting joins the localized hello, a space,
                                            // NmHandlr from the lookup and the stored UserName
                                            // with nothing between the last two. If FindUserInfo
                                            // returns null, this line throws and GreetingIntent's
                                            // catch handles it.
                                            Text = await ChatResponses.Hello.ToUserLocale(context) + " " + userinfo.NmHandlr + context.GetUserDataString(BotStateKeys.UserName),
                                            Weight = TextWeight.Bolder,
                                            IsSubtle = true
                                        },
                                        new TextBlock()
                                        {
                                            Text = await ChatResponses.SelectOption.ToUserLocale(context),
                                            Wrap = true
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };

                // Each Type value equals a LUIS intent name and is not an EPS keyword, so
                // MessageReceivedAsync passes it to LUIS as text. The trailing spaces in "ePS
                // Access   " are trimmed there first.
                card.Actions = new List<ActionBase>()
            {
                new SubmitAction(){ Title = "Find Order", Speak = "Find Order", DataJson = @"{ ""Type"": ""Find Order"" }"} ,
                new SubmitAction(){ Title = "Reminder Mail", Speak = "Reminder Mail", DataJson = @"{ ""Type"": ""Reminder Mail"" }"},
                new SubmitAction(){ Title = "ePS Access", Speak = "ePS Access", DataJson = @"{ ""Type"": ""ePS Access   "" }"},
                new SubmitAction(){ Title = "Order Document", Speak = "Order Document", DataJson = @"{ ""Type"": ""Order Document"" }"}
            };

                var attachment = new Microsoft.Bot.Connector.Attachment()
                {
                    ContentType = AdaptiveCard.ContentType,
                    Content = card
                };

                var reply = context.MakeMessage();
                reply.Attachments.Add(attachment);
                await context.PostAsync(reply);

                context.Wait(MessageReceivedAsync);
            }
        }

        /// <summary>
        /// Asks for an order number and sets OrderStatus. OrderReceivedAsync then calls FindOrder,
        /// and ProcessRequest answers in its status branch.
        /// </summary>
        private async Task OrderStatusIntent(IDialogContext context)
        {
            try
            {
                await context.PostAsync(await ChatResponses.Intent_OrderStatusReq.ToUserLocale(context));
                context.SetUserDataBoolean(BotStateKeys.OrderStatus, true);

                context.Wait(OrderReceivedAsync);
            }
            catch (Exception)
            {
                await context.PostAsync(await ChatResponses.ExceptionNoneIntent.ToUserLocale(context));
                await StartAsync(context);
            }
        }

        /// <summary>
        /// Offers two English options with a localized prompt and retry text, up to 20 attempts.
        /// FindOrderReplyAsync compares the chosen text case-insensitively.
        /// </summary>
        private async Task FindOrderIntent(IDialogContext context)
        {
            try
            {
                PromptDialog.Choice(
                    context: context,
                    resume: FindOrderReplyAsync,
                    options: new[] { "Check details of an order", "Find all my orders" },
                    prompt: await ChatResponses.Intent_Select.ToUserLocale(context),
                    retry: await (ChatResponses.DidNotUnderstand_1 + ChatResponses.SelectOption).ToUserLocale(context),
                    attempts: 20);
            }
            catch (Exception)
            {
                await context.PostAsync(await ChatResponses.ExceptionNoneIntent.ToUserLocale(context));
                await StartAsync(context);
            }
        }
        /// <summary>
        /// Same prompt pattern as FindOrderIntent, resuming in AccessReplyAsync with a buyer or
        /// supplier choice.
        /// </summary>
        private async Task AccessIntent(IDialogContext context)
        {
            try
            {
                PromptDialog.Choice(
                    context: context,
                    resume: AccessReplyAsync,
                    options: new[] { "Buyer Portal Access", "Supplier Portal Access" },
                    prompt: await ChatResponses.Intent_Select.ToUserLocale(context),
                    retry: await (ChatResponses.DidNotUnderstand_1 + ChatResponses.SelectOption).ToUserLocale(context),
                    attempts: 20);
            }
            catch (Exception)
            {
                await context.PostAsync(await ChatResponses.ExceptionNoneIntent.ToUserLocale(context));
                await StartAsync(context);
            }
        }

        /// <summary>
        /// Sets OrderDocument. OrderReceivedAsync checks this flag before the others, so a document
        /// lookup wins even if another mode flag is still set.
        /// </summary>
        private async Task OrderCopyIntent(IDialogContext context)
        {
            try
            {
                await context.PostAsync(await (ChatResponses.OrderDocumentIntent_Assurance + ChatResponses.Intent_OrderRequest).ToUserLocale(context));
                context.SetUserDataBoolean(BotStateKeys.OrderDocument, true);

                context.Wait(OrderReceivedAsync);
            }
            catch (Exception)
            {
                await context.PostAsync(await ChatResponses.ExceptionNoneIntent.ToUserLocale(context));
                await StartAsync(context);
            }
        }

        /// <summary>
        /// Posts buyer or supplier access instructions for the chosen option and returns to the
        /// main router.
        /// </summary>
        public async Task AccessReplyAsync(IDialogContext context, IAwaitable<string> result)
        {
            var message = await result;
            // Both sides are upper-cased, so a difference in letter case between the returned
            // choice and the option text does not matter.
            if (message.ToUpper() == "Buyer Portal Access".ToUpper())
            {
                await context.PostAsync(await ChatResponses.BuyerAccessInst.ToUserLocale(context));
                context.SetUserDataBoolean(BotStateKeys.BuyerAccess, false);
                context.Wait(MessageReceivedAsync);
            }
            else if (message.ToUpper() == "Supplier Portal Access".ToUpper())
            {
                await context.PostAsync(await ChatResponses.SupplierAccessInst.ToUserLocale(context));
                context.SetUserDataBoolean(BotStateKeys.SupplierAccess, false);
                context.Wait(MessageReceivedAsync);
            }
            else
            {
                await context.PostAsync(await ChatResponses.DidNotUnderstand.ToUserLocale(context));
            }
            // This call runs after every branch, including the unrecognized one.
            _allorder.SupplierAccess(userId, true, false);
        }

        /// <summary>
        /// This Method handles the option chosen for finding orders
        /// </summary>
        /// <param name="context"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public async Task FindOrderReplyAsync(IDialogContext context, IAwaitable<string> result)
        {
            var message = await result;
            // Replaced only on the find-all path.
            var supordrlist = new List<OrderDomain.Model.DomainLayer.Entities.Main>();

            try
            {
                // Sets FindOrder and waits for an order number in OrderReceivedAsync.
                if (message.ToUpper() == "Check details of an order".ToUpper())
                {
                    await context.PostAsync(await ChatResponses.Intent_OrderRequest.ToUserLocale(context));
                    context.SetUserDataBoolean(BotStateKeys.FindOrder, true);
                    context.Wait(OrderReceivedAsync);
                }
                else if (message.ToUpper() == "Find all my orders".ToUpper())
                {
                    // The flag must be set before the call, because FindSuppMonthsOrders does
                    // nothing unless it is set and also passes it to the service.
                    context.SetUserDataBoolean(BotStateKeys.FindAllOrders, true);
                    supordrlist = await FindSuppMonthsOrders(context, supordrlist);
                    context.Wait(MessageReceivedAsync);
                }
                else
                {
                    await context.PostAsync(await ChatResponses.DidNotUnderstand.ToUserLocale(context));
                }
            }
            catch (Exception ex)
            {
                // This rethrow leaves the dialog instead of going through the Error flag path used
                // by the routing methods.
                throw new Exception(ChatResponses.ServiceException, ex);
            }
        }

        /// <summary>
        /// This Method is to find the orders for a suppliers in the last 6 month
        /// </summary>
        /// <param name="context"></param>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private async Task<List<OrderDomain.Model.DomainLayer.Entities.Main>> FindSuppMonthsOrders(IDialogContext context, List<OrderDomain.Model.DomainLayer.Entities.Main> orderInfo)
        {
            #region Find Supplier Access Orders
            // When FindAllOrders is not set, the list passed in is returned unchanged.
            if (context.GetUserDataBoolean(BotStateKeys.FindAllOrders))
            {
                bool isSameContext;
                // TryGetValue leaves the bool false when the key is missing.
                context.UserData.TryGetValue(BotStateKeys.SupplierAccess, out isSameContext);

                bool IsFindAllOrders;
                context.UserData.TryGetValue(BotStateKeys.FindAllOrders, out IsFindAllOrders);

                // Both stored flags are passed to the service, which returns every order for the
                // user; the six-month filter is applied below.
                orderInfo = _allorder.SupplierAccess(userId, isSameContext, IsFindAllOrders).ToList();

                // With no orders, the no-orders text is posted and OrderOK and FindAllOrders are
                // cleared.
                if (orderInfo.Count() == 0)
                {
                    await context.PostAsync(await ChatResponses.UserNoOrders.ToUserLocale(context));
                    context.SetUserDataBoolean(BotStateKeys.OrderOK, false);
                    context.SetUserDataBoolean(BotStateKeys.FindAllOrders, false);
                }
                else
                {
                    // The cutoff uses the server clock. On 15 August it is 15 February, so an
                    // order dated 14 February is excluded. On 31 August, AddMonths clamps the
                    // cutoff to the last day of February.
                    var ordercount = (from o in orderInfo
                                      where o.OrderDate >= DateTime.Now.AddMonths(-6)
                                      select o.OrderNo + "/" + o.OrderVer).Count();
                    if (ordercount > 0)
                    {
                        // The same count is formatted with a trailing space and joined to the
                        // localized text. For example, 3 orders give "3 " followed by that text.
                        var orderCountText = string.Format("{0} ", (from o in orderInfo
                                                                     where o.OrderDate >= DateTime.Now.AddMonths(-6)
                                                                     select (o.OrderNo + "/" + o.OrderVer)).Count());
                        var msg = orderCountText + await (ChatResponses.UserOrderCountText + ChatResponses.UserOrdersText).ToUserLocale(context);

                        var orders = (from o in orderInfo
                                      where o.OrderDate >= DateTime.Now.AddMonths(-6)
                                      select o.OrderNo + "/" + o.OrderVer).ToList();

                        // Each order is appended as "OrderNo/OrderVer" after three CRLF pairs.
                        // Orders 1234567/001 and 7654321/002 give msg +
                        // "\r\n\r\n\r\n1234567/001\r\n\r\n\r\n7654321/002".
                        msg = orders.Aggregate(msg, (current, order) => current + "\r\n\r\n\r\n" + order);

                        var ContactMessage = await ChatResponses.ContactSupport.ToUserLocale(context);
                        msg = msg + "\r\n\r\n\r\n" + ContactMessage;

                        await context.PostAsync(msg);
                    }
                    else
                    {
                        // Orders exist, but all are older than six months, so a different text is
                        // posted; OrderOK is left as it was.
                        await context.PostAsync(await ChatResponses.UserNoOrders1.ToUserLocale(context));
                        context.SetUserDataBoolean(BotStateKeys.FindAllOrders, false);
                    }
                }
            }
            #endregion
            return orderInfo;
        }

        /// <summary>
        /// Waits for "number/amendment" input. It validates the input, picks a lookup from the mode
        /// flags in the order OrderDocument, FindOrder, Reminder, OrderStatus, and passes each
        /// returned order to ProcessRequest.
        /// </summary>
        public virtual async Task OrderReceivedAsync(IDialogContext context, IAwaitable<IMessageActivity> result)
        {
            var message = await result;
            var orderInfo = new List<OrderDomain.Model.DomainLayer.Entities.Main>();
            // On bad input this posts its own error, re-registers this method and returns null, so
            // nothing else happens on this turn.
            var userOrder = await CheckOrderReceivedValues(context, message);

            try
            {
                if (userOrder != null && userId != null)
                {
                    if (context.GetUserDataBoolean(BotStateKeys.OrderDocument))
                    {
                        orderInfo = await FindOrderDoc(context);
                    }
                    else if (context.GetUserDataBoolean(BotStateKeys.FindOrder))
                    {
                        orderInfo = await FindOrder(context);
                    }
                    else if (context.GetUserDataBoolean(BotStateKeys.Reminder))
                    {
                        // The Reminder and OrderStatus modes use the same order lookup as
                        // FindOrder; FindOrder reads the Reminder flag itself.
                        orderInfo = await FindOrder(context);
                    }
                    else if (context.GetUserDataBoolean(BotStateKeys.OrderStatus))
                    {
                        orderInfo = await FindOrder(context);

                    }
                    else
                    {
                        await context.PostAsync(await ChatResponses.OrderNoError.ToUserLocale(context));
                    }

                    // An empty list skips the loop; the lookup has already posted not-found and
                    // registered the main wait. After the first order clears its mode flag, later
                    // orders produce no reply unless another mode flag is still set.
                    foreach (var ord in orderInfo)
                    {
                        CheckBuyerSupplierStatus(ord, out string supplierStatus, out string buyerStatus);
                        await ProcessRequest(context, orderInfo, ord, supplierStatus, buyerStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ChatResponses.ServiceException, ex);
            }
        }

        /// <summary>
        /// Converts the numeric Status and StatusBuy codes into labels: 1 New, 2 Read, 3 Answered,
        /// 4 Deleted, anything else "". For example, Status 3 and StatusBuy 7 give "Answered" and
        /// "".
        /// </summary>
        private static void CheckBuyerSupplierStatus(OrderDomain.Model.DomainLayer.Entities.Main ord, out string supplierStatus, out string buyerStatus)
        {
            switch (ord.Status)
            {
                case 1: supplierStatus = "New";
                    break;
                case 2: supplierStatus = "Read";
                    break;
                case 3: supplierStatus = "Answered";
                    break;
                case 4: supplierStatus = "Deleted";
                    break;
                default:
                    supplierStatus = "";
                    break;
            }

            switch (ord.StatusBuy)
            {
                case 1: buyerStatus = "New";
                    break;
                case 2: buyerStatus = "Read";
                    break;
                case 3: buyerStatus = "Answered";
                    break;
                case 4: buyerStatus = "Deleted";
                    break;
                default:
                    buyerStatus = "";
                    break;
            }
        }

        /// <summary>
        /// Lists the user's orders with the find-all argument false and sets OrderOK depending on
        /// whether any came back. An empty result posts the no-orders text and returns to the main
        /// router.
        /// </summary>
        private async Task<List<OrderDomain.Model.DomainLayer.Entities.Main>> SupplierAccess(IDialogContext context)
        {
            #region Find Supplier Access Orders
            bool isSameContext;
            // The stored SupplierAccess flag is forwarded to the service unchanged.
            context.UserData.TryGetValue(BotStateKeys.SupplierAccess, out isSameContext);

            var orderInfo = _allorder.SupplierAccess(userId, isSameContext, false).ToList();

            if (orderInfo.Count() == 0)
            {
                await context.PostAsync(await ChatResponses.UserNoOrders.ToUserLocale(context));
                context.Wait(MessageReceivedAsync);
                context.SetUserDataBoolean(BotStateKeys.OrderOK, false);
            }
            else
            {
                context.SetUserDataBoolean(BotStateKeys.OrderOK, true);
            }
            #endregion
            return orderInfo;            
        }

        /// <summary>
        /// Looks up the order document using the parsed orderNo and amendment and the OrderDocument
        /// flag. OrderOK becomes true only when records come back.
        /// </summary>
        private async Task<List<OrderDomain.Model.DomainLayer.Entities.Main>> FindOrderDoc(IDialogContext context)
        {
            bool isSameContext;
            context.UserData.TryGetValue(BotStateKeys.OrderDocument, out isSameContext);

            var orderInfo = _orderdoc.FindOrderDoc(orderNo, amendment, userId, isSameContext).ToList();

            if (orderInfo.Count() == 0)
            {
                await context.PostAsync(await ChatResponses.NotFoundOrder.ToUserLocale(context));
                // No records means the loop in OrderReceivedAsync does not run and ProcessRequest
                // never registers a wait, so this wait returns the conversation to the main
                // router. OrderDocument is cleared so the next order entry starts fresh.
                context.Wait(MessageReceivedAsync);
                context.SetUserDataBoolean(BotStateKeys.OrderOK, false);
                context.SetUserDataBoolean(BotStateKeys.OrderDocument, false);
            }
            else
            {
                context.SetUserDataBoolean(BotStateKeys.OrderOK, true);
            }

            return orderInfo;
        }

        /// <summary>
        /// Looks up an order using the parsed values, forwarding the FindOrder and Reminder flags.
        /// Both are read before the call because the not-found branch clears them.
        /// </summary>
        private async Task<List<OrderDomain.Model.DomainLayer.Entities.Main>> FindOrder(IDialogContext context)
        {
            bool isSameContext, isReminder;
            context.UserData.TryGetValue(BotStateKeys.FindOrder, out isSameContext);
            context.UserData.TryGetValue(BotStateKeys.Reminder, out isReminder);

            var orderInfo = _order.FindOrder(orderNo, amendment, userId, isSameContext, isReminder).ToList();

            // On a miss, all three modes served by this lookup are cleared together with OrderOK,
            // since the caller may have been in any of them.
            if (orderInfo.Count() == 0)
            {
                await context.PostAsync(await ChatResponses.NotFoundOrder.ToUserLocale(context));
                context.Wait(MessageReceivedAsync);
                context.SetUserDataBoolean(BotStateKeys.OrderOK, false);
                context.SetUserDataBoolean(BotStateKeys.FindOrder, false);
                context.SetUserDataBoolean(BotStateKeys.Reminder, false);
                context.SetUserDataBoolean(BotStateKeys.OrderStatus, false);
            }
            else
            {
                context.SetUserDataBoolean(BotStateKeys.OrderOK, true);
            }
            return orderInfo;
        }
        /// <summary>
        /// Replies about one order according to the active mode, checked in the order Reminder,
        /// OrderStatus, FindOrder, OrderDocument. Each branch clears its own flag and returns to
        /// the main router. Nothing happens unless OrderOK is set.
        /// </summary>
        private async Task ProcessRequest
            (IDialogContext context, List<OrderDomain.Model.DomainLayer.Entities.Main> orderInfo,
            OrderDomain.Model.DomainLayer.Entities.Main ord, string supplierStatus, string buyerStatus)
        {
            // FindOrder and FindOrderDoc set OrderOK to true only when their lookup returned
            // records.
            if (context.GetUserDataBoolean(BotStateKeys.OrderOK))
            {
                if (context.GetUserDataBoolean(BotStateKeys.Reminder))
                {
                    if (!string.IsNullOrEmpty(ord.OrderNo))
                    {
                        // When the supplier side is New or Read, the reply lists supplier status
                        // before buyer status. For example, Status 2 gives supplier status "Read".
                        if (ord.Status == 1 || ord.Status == 2)
                        {
                            await context.PostAsync(await (ChatResponses.OrderDetailsHeaderText + ChatResponses.OrderNumber).ToUserLocale(context)
                            + string.Format("{0}/{1}", ord.OrderNo, ord.OrderVer)
                            + await ChatResponses.SupplierStatusText.ToUserLocale(context) + string.Format("{0} ", supplierStatus)
                            + await ChatResponses.BuyerStatusText.ToUserLocale(context) + string.Format("{0} ", buyerStatus)
                            + await ChatResponses.OrderDetailsFooterText.ToUserLocale(context));
                            context.SetUserDataBoolean(BotStateKeys.Reminder, false);
                            context.Wait(MessageReceivedAsync);
                        }
                        else if (ord.StatusBuy == 1)
                        {
                            await context.PostAsync(await (ChatResponses.OrderDetailsHeaderText + ChatResponses.OrderNumber).ToUserLocale(context)
                            + string.Format("{0}/{1}", ord.OrderNo, ord.OrderVer)
                            + await ChatResponses.BuyerStatusText.ToUserLocale(context) + string.Format("{0} ", buyerStatus)
                            + await ChatResponses.SupplierStatusText.ToUserLocale(context) + string.Format("{0} ", supplierStatus)
                            + await ChatResponses.OrderDetailsFooterText.ToUserLocale(context));
                            context.SetUserDataBoolean(BotStateKeys.Reminder, false);
                            context.Wait(MessageReceivedAsync);
                        }
                        else
                        {
                            await context.PostAsync(string.Format("{0} / {1} ", ord.OrderNo, ord.OrderVer) + await ChatResponses.OrderAnswered.ToUserLocale(context));
                            context.SetUserDataBoolean(BotStateKeys.Reminder, false);
                            context.Wait(MessageReceivedAsync);
                        }
                    }
                    else
                    {
                        // A record without an order number gets the unknown-order text.
                        await context.PostAsync(await ChatResponses.OrderUnknown.ToUserLocale(context));
                        context.SetUserDataBoolean(BotStateKeys.Reminder, false);
                        context.Wait(MessageReceivedAsync);
                    }
                }
                else if (context.GetUserDataBoolean(BotStateKeys.OrderStatus))
                {
                    if (!string.IsNullOrEmpty(ord.OrderNo))
                    {
                        // The status reply contains the two status labels but not the order
                        // number.
                        await context.PostAsync(await ChatResponses.OrderDetailsHeaderText.ToUserLocale(context)
                        + await ChatResponses.BuyerStatusText.ToUserLocale(context) + string.Format("{0} ", buyerStatus)
                        + await ChatResponses.SupplierStatusText.ToUserLocale(context) + string.Format("{0}", supplierStatus));
                        context.SetUserDataBoolean(BotStateKeys.OrderStatus, false);
                        context.Wait(MessageReceivedAsync);
                    }
                    else
                    {
                        await context.PostAsync(await ChatResponses.OrderUnknown.ToUserLocale(context));
                        context.SetUserDataBoolean(BotStateKeys.OrderStatus, false);
                        context.Wait(MessageReceivedAsync);
                    }
                }
                else if (context.GetUserDataBoolean(BotStateKeys.FindOrder))
                {
                    if (!string.IsNullOrEmpty(ord.OrderNo))
                    {
                        // The find reply starts with "OrderNo/OrderVer", then the found text and
                        // both statuses.
                        await context.PostAsync(string.Format("{0}/{1}", ord.OrderNo, ord.OrderVer)
                        + await ChatResponses.OrderFound.ToUserLocale(context)
                        + await ChatResponses.OrderDetailsHeaderText.ToUserLocale(context)
                        + await ChatResponses.BuyerStatusText.ToUserLocale(context) + string.Format("{0} ", buyerStatus)
                        + await ChatResponses.SupplierStatusText.ToUserLocale(context) + string.Format("{0} ", supplierStatus)
                        );
                        context.SetUserDataBoolean(BotStateKeys.FindOrder, false);
                        context.Wait(MessageReceivedAsync);
                    }
                    else
                    {
                        await context.PostAsync(await ChatResponses.OrderUnknown.ToUserLocale(context));
                        context.SetUserDataBoolean(BotStateKeys.FindOrder, false);
                        context.Wait(MessageReceivedAsync);
                    }
                }
                else if (context.GetUserDataBoolean(BotStateKeys.OrderDocument))
                {
                    // A non-empty list confirms that the document was sent, quoting the number and
                    // version.
                    if (orderInfo.Count > 0)
                    {
                        await context.PostAsync(await ChatResponses.OrderDocumentSent.ToUserLocale(context)
                        + string.Format("{0}/{1}", ord.OrderNo, ord.OrderVer)
                        + await ChatResponses.OrderDocConfirm.ToUserLocale(context));
                        context.SetUserDataBoolean(BotStateKeys.OrderDocument, false);
                        context.Wait(MessageReceivedAsync);
                    }
                    else
                    {
                        await context.PostAsync(await ChatResponses.UserNoOrderDoc.ToUserLocale(context));
                        context.SetUserDataBoolean(BotStateKeys.OrderDocument, false);
                        context.Wait(MessageReceivedAsync);
                    }
                }
            }
        }

        /// <summary>
        /// Check if the orderNo and amendment has right format
        /// </summary>
        /// <param name="context"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private async Task<string[]> CheckOrderReceivedValues
            (IDialogContext context, IMessageActivity message)
        {
            string[] userOrder = null;
            var userinput = (message.Text ?? "").Trim();
            // The order number must be exactly seven ASCII letters or digits, and the amendment
            // exactly three digits. "AB12345/001" passes; "AB12345/01" fails the amendment and
            // "AB-2345/001" fails the number.
            Regex regx = new Regex(@"^[a-zA-Z0-9]{7}$");
            Regex regxAmend = new Regex(@"^[0-9]{3}$");
            // Input without a slash is rejected here, and the user stays in order entry.
            if (userinput.Contains("/"))
            {
                userOrder = userinput.Split('/');
            }
            else
            {
                // Every rejection posts an error, re-registers OrderReceivedAsync so the next
                // message is another attempt, and clears OrderOK. The mode flags stay set.
                await context.PostAsync(await ChatResponses.IncorrectFormat.ToUserLocale(context));
                context.Wait(OrderReceivedAsync);
                context.SetUserDataBoolean(BotStateKeys.OrderOK, false);
                return userOrder;
            }
            // The order number and amendment are only taken when there are exactly two parts. With
            // "a/b/c" they are left empty, so the regexes below reject the input.
            orderNo = amendment = string.Empty;
            if (userOrder.Count() > 0 && userOrder.Count() == 2)
            {
                // Each part is trimmed, so "AB12345 / 001" passes as well.
                orderNo = userOrder[0].Trim();
                amendment = userOrder[1].Trim();
            }

            if (!regx.IsMatch(orderNo))
            {
                await context.PostAsync(await ChatResponses.OrderNoError.ToUserLocale(context));
                context.Wait(OrderReceivedAsync);
                context.SetUserDataBoolean(BotStateKeys.OrderOK, false);
                // Returning null makes OrderReceivedAsync skip the lookup; orderNo and amendment
                // keep the rejected values.
                return userOrder = null;
            }
            else if (!regxAmend.IsMatch(amendment))
            {
                await context.PostAsync(await ChatResponses.OrderNoError.ToUserLocale(context));
                context.Wait(OrderReceivedAsync);
                context.SetUserDataBoolean(BotStateKeys.OrderOK, false);
                return userOrder = null;
            }
            return userOrder;
        }

        /// <summary>
        /// Waits for "number/amendment" input while stopping reminders. It asks the reminder
        /// service to stop mails for the parsed order, looks the order up for the confirmation
        /// text, and reports the result per returned order.
        /// </summary>
        public virtual async Task StopReminderAsync(IDialogContext context, IAwaitable<IMessageActivity> result)
        {
            var message = await result;
            var orderInfo = new List<OrderDomain.Model.DomainLayer.Entities.Main>();
            int ReminderStop = 0;
            var userOrder = await CheckStopReminderValues(context, message);

            try
            {
                if (userOrder != null && userId != null)
                {
                    if (context.GetUserDataBoolean(BotStateKeys.Reminder))
                    {
                        bool isSameContext;
                        context.UserData.TryGetValue(BotStateKeys.Reminder, out isSameContext);
                        // The result is treated as a count: zero means nothing was stopped.
                        ReminderStop = _reminder.StopRemindermail(orderNo, true, amendment, userId, isSameContext);
                        // The same local is reused, now loaded from the FindOrder flag, and the
                        // lookup is made with the reminder argument false.
                        context.UserData.TryGetValue(BotStateKeys.FindOrder, out isSameContext);
                        orderInfo = _order.FindOrder(orderNo, amendment, userId, isSameContext, false).ToList();
                        // Zero is reported as not found; Reminder and OrderOK are cleared and the
                        // conversation returns to the main router.
                        if (ReminderStop == 0)
                        {
                            await context.PostAsync(await ChatResponses.NotFoundOrder.ToUserLocale(context));
                            context.Wait(MessageReceivedAsync);
                            context.SetUserDataBoolean(BotStateKeys.OrderOK, false);
                            context.SetUserDataBoolean(BotStateKeys.Reminder, false);
                        }
                        else
                        {
                            context.SetUserDataBoolean(BotStateKeys.OrderOK, true);
                        }
                    }
                    else
                    {
                        // Without the Reminder flag, the user is asked again and this method keeps
                        // waiting.
                        await context.PostAsync(await ChatResponses.OrderFormatError.ToUserLocale(context));
                        context.Wait(StopReminderAsync);
                        context.SetUserDataBoolean(BotStateKeys.OrderOK, false);
                    }
                    // Both flags are true only when the stop succeeded on this turn, because the
                    // branches above set OrderOK false otherwise.
                    if (context.GetUserDataBoolean(BotStateKeys.OrderOK) && context.GetUserDataBoolean(BotStateKeys.Reminder))
                    {
                        foreach (var ord in orderInfo)
                        {
                            // Each returned order gets a confirmation that quotes its number and
                            // version.
                            if (ReminderStop > 0)
                            {                                
                                await context.PostAsync(await ChatResponses.ReminderDetailsText.ToUserLocale(context)
                                    + string.Format("{0}/{1}", ord.OrderNo, ord.OrderVer)
                                    + await ChatResponses.ReminderDetails.ToUserLocale(context));
                                context.SetUserDataBoolean(BotStateKeys.Reminder, false);
                                context.Wait(MessageReceivedAsync);
                            }
                            else
                            {
                                await context.PostAsync(await ChatResponses.ReminderError.ToUserLocale(context));
                                context.SetUserDataBoolean(BotStateKeys.Reminder, false);
                                context.Wait(MessageReceivedAsync);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ChatResponses.ServiceException, ex);
            }
        }

        /// <summary>
        /// Applies the same format rules as CheckOrderReceivedValues but re-registers
        /// StopReminderAsync. Unlike the missing-slash case, a failed number or amendment check
        /// leaves OrderOK unchanged.
        /// </summary>
        private async Task<string[]> CheckStopReminderValues
            (IDialogContext context, IMessageActivity message)
        {
            string[] userOrder = null;
            var userinput = (message.Text ?? "").Trim();
            Regex regx = new Regex(@"^[a-zA-Z0-9]{7}$");
            Regex regxAmend = new Regex(@"^[0-9]{3}$");
            if (userinput.Contains("/"))
            {
                userOrder = userinput.Split('/');
            }
            else
            {
                await context.PostAsync(await ChatResponses.IncorrectFormat.ToUserLocale(context));
                context.Wait(StopReminderAsync);
                context.SetUserDataBoolean(BotStateKeys.OrderOK, false);
                return userOrder;
            }
            orderNo = amendment = string.Empty;
            // With exactly two parts the values are taken; otherwise both stay empty and the
            // checks below reject the input.
            if (userOrder.Count() > 0 && userOrder.Count() == 2)
            {
                orderNo = userOrder[0].Trim();
                amendment = userOrder[1].Trim();
            }
            if (!regx.IsMatch(orderNo))
            {
                await context.PostAsync(await ChatResponses.OrderNoError.ToUserLocale(context));
                context.Wait(StopReminderAsync);
                return userOrder = null;
            }
            else if (!regxAmend.IsMatch(amendment))
            {
                await context.PostAsync(await ChatResponses.OrderNoError.ToUserLocale(context));
                context.Wait(StopReminderAsync);
                return userOrder = null;
            }
            return userOrder;
        }

        /// <summary>
        /// Both options set Reminder. "Reminder Email Status" continues in OrderReceivedAsync,
        /// where the flag selects FindOrder and the reminder branch of ProcessRequest. "Stop
        /// Reminder Mails" continues in StopReminderAsync.
        /// </summary>
        public async Task ReminderMailReplyAsync(IDialogContext context, IAwaitable<string> result)
        {
            var message = await result;

            if (message.ToUpper() == "Reminder Email Status".ToUpper())
            {
                await context.PostAsync(await ChatResponses.Intent_ReminderReq.ToUserLocale(context));
                context.SetUserDataBoolean(BotStateKeys.Reminder, true);
                context.Wait(OrderReceivedAsync);
            }
            else if (message.ToUpper() == "Stop Reminder Mails".ToUpper())
            {
                await context.PostAsync(await ChatResponses.Intent_OrderRequestRem.ToUserLocale(context));
                context.SetUserDataBoolean(BotStateKeys.Reminder, true);
                context.Wait(StopReminderAsync);
            }
            else
            {
                await context.PostAsync(await ChatResponses.DidNotUnderstand.ToUserLocale(context));
            }
        }

        /// <summary>
        /// Offers the two reminder options; if building the prompt fails, the dialog restarts
        /// without posting a message.
        /// </summary>
        private async Task ReminderEmailIntent(IDialogContext context)
        {
            try
            {
                PromptDialog.Choice(
                context: context,
                resume: ReminderMailReplyAsync,
                options: new[] { "Reminder Email Status", "Stop Reminder Mails" },
                prompt: await ChatResponses.Intent_Select.ToUserLocale(context),
                retry: await (ChatResponses.DidNotUnderstand_1 + ChatResponses.SelectOption).ToUserLocale(context),
                attempts: 20);
            }
            catch (Exception)
            {
                await StartAsync(context);
            }
        }

        /// <summary>
        /// Resumes when the incident form finishes and passes the answers to the incident service.
        /// The returned incident number is posted back to the user.
        /// </summary>
        private async Task IncidentIntent(IDialogContext context, IAwaitable<IncidentForm> result)
        {
            try
            {
                var success = await result;
                // The enum values are cast to their underlying integers before they go to the
                // service.
                var impact = (int)success.Impact;
                var urgency = (int)success.Urgency;

                var incidentNo = _snow.CreateIncident(userId, success.Summary, success.Description, impact, urgency);
                await context.PostAsync($"Incident {incidentNo} created successfully");
                context.Wait(MessageReceivedAsync);
            }

            catch (FormCanceledException<IncidentForm> e)
            {
                string reply;

                // A cancellation with no inner exception means the user quit, and e.Last names the
                // step where they stopped. Otherwise the form failed and a generic retry message
                // is posted.
                if (e.InnerException == null)
                {
                    reply = $"You quit on {e.Last} -- Snow Incident creation has been cancelled";
                }
                else
                {
                    reply = "Sorry, I've had a short circuit. Please try again.";
                }

                await context.PostAsync(reply);
                context.Wait(MessageReceivedAsync);
            }
        }

        /// <summary>
        /// Acknowledges thanks and returns to the main router, restarting the dialog if posting
        /// fails.
        /// </summary>
        private async Task ThankYouIntent(IDialogContext context)
        {
            try
            {
                await context.PostAsync(await ChatResponses.HappyToHelp.ToUserLocale(context));
                context.Wait(MessageReceivedAsync);
            }
            catch (Exception)
            {
                await StartAsync(context);
            }
        }
    }
}
