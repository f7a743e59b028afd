/*
 * Fixed reply texts for the bot, kept as static strings so every caller shares one wording. The
 * texts use Markdown: "\n\n" for a paragraph break, ** for bold and [text](url) for links. Several
 * entries are fragments with leading or trailing spaces or a lowercase start, meant to be joined
 * to a name, order number or count. A few contain string.Format slots that BotException fills.
 */
namespace ZenleNo.Helpers
{
    public static class ChatResponses
    {
        public static readonly string WelcomeEPS = "Welcome to EPS Support(eps.support@company.example)!.\n\n Type your query";
        /// <summary>
        /// Starts with " , ", so it reads correctly only after the user's name is put in front of
        /// it, e.g. name + WelcomeUser gives "name , to ePS BOT. Please select your option".
        /// </summary>
        public static readonly string WelcomeUser = " , to ePS BOT. Please select your option";
        public static readonly string UserAuthenticate = "You are not a valid user for ePS application.\n\n Please contact ePS support(eps.support@company.example) for further queries\n";

        public static readonly string NotImplemented = "We are working on it, will be available soon !\n\n Is there anything else we can help ?";

        public static readonly string NotTypedOrder = "Please type your Order No.\n\n";

        public static readonly string NotTypedUserId = "Please type your User Id\n\n";

        /// <summary>
        /// The two \n\n breaks split the two possible reasons and the support line into separate
        /// paragraphs.
        /// </summary>
        public static readonly string NotFoundOrder = "Order could not be found.\n\n Either you are not the buyer for the order Or you do not belong to the same section as the buyer of the order . \n\n For any further concerns, contact ePS support(eps.support@company.example). \n\n";

        /// <summary>
        /// Same text as Format below. The bracketed value shows users the expected order pattern.
        /// </summary>
        public static readonly string IncorrectFormat = "Please provide your order in correct format [M101010/001]. \n\n";

        public static readonly string UserNotFound = "User does not exists. \n\n";

        /// <summary>
        /// Same text as IncorrectFormat.
        /// </summary>
        public static readonly string Format = "Please provide your order in correct format [M101010/001]. \n\n";

        public static readonly string DidNotUnderstand = "I didn't understand, please contact ePS support(eps.support@company.example) for further queries.\n\n";

        /// <summary>
        /// Used when the user must pick from the offered options instead of typing free text.
        /// </summary>
        public static readonly string DidNotUnderstand_1 = "You need to choose an option.Contact ePS support(eps.support@company.example) for any further queries.\n\n";

        public static readonly string ExceptionNoneIntent = "There was an exception processing the intent, please contact support for further queries.\n\n";

        public static readonly string GreetingName = "Hello! To get ePS assistance, please type your VCN ID";

        public static readonly string Hello = "Hi";

        public static readonly string SelectOption = "Please choose the appropriate option, to get more assistence";

        /// <summary>
        /// The numbered options are plain text separated by \n\n, so each one shows as its own
        /// paragraph rather than as a Markdown list.
        /// </summary>
        public static readonly string NoneIntentMessage =
            "I dont understand you, make sure to remove typos.\n\n I can help you with the following options, \n\n 1. Order Details\n\n 2. Reminder email status and stopping reminder emails\n\n 3. Order Document\n\n 4. Access related queries\n\nFor other queries,contact ePS support(eps.support@company.example)";

        /// <summary>
        /// Steps are separated by a single "\n", which Markdown treats as a soft line break, unlike
        /// the "\n\n" used in most other texts.
        /// </summary>
        public static readonly string BuyerAccessInst =
            "For new buyer, requires access to GPS application for the ePS access, following is how you apply for GPS Application Access,\n 1. Click [FAROS](http://access-portal.example/) \n2. Under Self Service, select **Business Applications** on the left menu.\n3. Enter 'GPS' in the search field and click the search button.\n 4. Click the ' + ' sign next to the service to request, and click Continue.\n 5. Select the role you want to apply for, and also make sure that it is the correct user id that are used for the application.\n6. Select the approver in the drop down list.\n 7. Click continue to submit the request.\n8. And you are done.\n\n Next, you need to wait unless the (GPS ARMS Team) team contacts you. Thank you.\n";
        public static readonly string SupplierAccessInst =
            "For a new supplier,\n 1. The respective buyer has to request the supplier host buyer to add the supplier in [VSIB](http://supplier-contacts.example/) application Suplier Contacts.\n 2. Once the supplier contact is added an email will be triggered to CMS team automatically. \n 3. Then the CMS team will provide the acces and provide the supplier with the credentials for accessing Supplier Portal.\n\n Please contact ePS support(eps.support@company.example) for further queries.\n\nThank you. \n";


        /// <summary>
        /// Opening fragment. The order number goes next, then OrderDocConfirm, giving "The Order
        /// document for the order &lt;no&gt; has been sent successfully to your email...".
        /// </summary>
        public static readonly string OrderDocumentSent =
            "The Order document for the order ";
        public static readonly string OrderDocConfirm = " has been sent successfully to your email. \n\n For further information, please contact ePS support(eps.support@company.example).\n\n";

        /// <summary>
        /// Bold, because a sent order document cannot be taken back.
        /// </summary>
        public static readonly string OrderDocumentIntent_Assurance = "**Please cross check your Order No. [Format:M101010/001] before typing since the order document once sent, cannot be reverted back.** \n\n";
        public static readonly string OrderStatusIntent_Assurance = "OK, Let me get you the Order Status in a few minutes\n\n";
        /// <summary>
        /// Same text as Intent_OrderDocReq.
        /// </summary>
        public static readonly string Intent_OrderRequest = "Type Order No. with Amendment [Format:M101010/001]";
        public static readonly string Intent_ReminderReq = "Type Order No. with Amendment [Format:M101010/001] for Reminder mail query";
        public static readonly string Intent_OrderStatusReq = "Type Order No. with Amendment [Format:M101010/001] to check the status of an order";
        public static readonly string Intent_OrderDocReq = "Type Order No. with Amendment [Format:M101010/001]";
        public static readonly string FindOrderIntent_Choice1 = "Please type your Order No. [Format:M101010/001]";
        public static readonly string FindOrderIntent_Choice2 = "Find all my orders";
        public static readonly string Intent_Select = "Please select an option";
        public static readonly string Select_Option = "Please confirm do you want to stop reminders mails";
        public static readonly string Boolean_Yes = "Yes";
        public static readonly string Boolean_No = "No";
        /// <summary>
        /// The bold notes warn that the order's status is changed for good once the number is
        /// typed.
        /// </summary>
        public static readonly string Intent_OrderRequestRem = "Type Order No. [Format:M101010/001].\n\n **Note status of this order will be updated and could not be revert back.** \n\n **Please cross check your Order No. before typing**";

        public static readonly string HappyToHelp = "Happy to Help,\n\nHope we have answered your queries.\n\nThanks for using EPS Bot.\n\n";

        public static readonly string EPSHelp = "I can help you with the below cases in EPS!";

        public static readonly string BuySupOption = "Buyer Access / Supplier Access";
        public static readonly string EPSTraining = "EPS Training";
        public static readonly string EPSOrderInfo = "Order Info";
        public static readonly string EPSReminder = "Reminder Email";
        public static readonly string EPSOrderChoiceText = "Below are the choices regarding orders";
        public static readonly string FindOrder = "Find Order";
        public static readonly string OrderCopy = "Order Copy";
        public static readonly string AccessIntent_Choice1 = "Buyer Portal Access";
        public static readonly string AccessIntent_Choice2 = "Supplier Portal Access";
        public static readonly string FindOrder_Details = "Check your order details\n";
        public static readonly string BuyerNotFound = "Buyer does not exist in ePS database, and does not have access to ePS";
        /// <summary>
        /// Lowercase and without a subject, so it only reads correctly after a buyer name or id.
        /// BuyerNotFound, by contrast, stands alone.
        /// </summary>
        public static readonly string BuyerFound = "does exist in ePS database, and have access to ePS";
        public static readonly string SupplierNotFound = "Supplier does not exist in ePS database, and does not have access to ePS Supplier Portal";
        /// <summary>
        /// Also a subjectless fragment that completes a sentence begun with the supplier's name or
        /// id.
        /// </summary>
        public static readonly string SupplierFound = "exists in ePS database, and does have access to ePS Supplier Portal";
        public static readonly string OrderFormatError = "Could not recognize the order format.\n\nType Order No. with Amendment [Format:M101010/001] ";
        public static readonly string OrderDetailsHeaderText = "**Your order details are:** \n\n";
        public static readonly string OrderNumber = " Order No.: \n\n";
        /// <summary>
        /// Starts with a paragraph break and ends with ": ", so a status value can be appended
        /// directly. BuyerStatusText below follows the same pattern.
        /// </summary>
        public static readonly string SupplierStatusText = "\n\n Supplier status of this order is: ";
        public static readonly string BuyerStatusText = "\n\n Buyer status of this order is: ";
        public static readonly string OrderDetailsFooterText = "\n\nPlease contact supplier to answer this order\n\nThat should stop the reminder email";
        /// <summary>
        /// Follows an order number: order + OrderAnswered gives "&lt;order&gt; is already
        /// answered."
        /// </summary>
        public static readonly string OrderAnswered = " is already answered.\n\n";
        public static readonly string OrderUnknown = "The order has not reached EPS or its an invalid Order No..\n\n Please contact ePS support(eps.support@company.example) for further assistance.";
        public static readonly string Buyer = "Buyer:\u00A0";
        /// <summary>
        /// The leading \n\n puts the supplier line in its own paragraph after the buyer line.
        /// </summary>
        public static readonly string Supplier = "\n\nSupplier:\u00A0";
        /// <summary>
        /// Follows an order number and leaves the sentence open for the buyer and supplier details.
        /// </summary>
        public static readonly string OrderFound = " has been found in ePS and \n\n";
        public static readonly string UserOrdersText = "The latest orders are:\n\n ";

        public static readonly string UserNoOrders = "You do not have any orders in EPS.\n\n Contact ePS support(eps.support@company.example) for any further queries.\n\n";

        public static readonly string UserNoOrderDoc = "You do not have any Order Document in EPS.\n\n. Please contact ePS support(eps.support@company.example) for any concerns. \n\n";
        /// <summary>
        /// Has no leading space, so the count put in front of it needs its own separator, e.g. "5 "
        /// + UserOrderCountText.
        /// </summary>
        public static readonly string UserOrderCountText = "orders are available in ePS for the last 6 months.\n\n";
        public static readonly string ContactSupport = "More than 6 months orders, Please contact to ePS support(eps.support@company.example).\n\n";
        public static readonly string ContactSupport1 = "Contact ePS support(eps.support@company.example) for any further queries.\n\n";
        public static readonly string UserNoOrders1 = "You do not have any orders in last 6 months.\n\n Please contact ePS support(eps.support@company.example) for further queries. \n\n";

        /// <summary>
        /// Opening fragment. The order number goes between it and ReminderDetails: "The respective
        /// order &lt;no&gt; has been updated...".
        /// </summary>
        public static readonly string ReminderDetailsText = "The respective order ";
        public static readonly string ReminderDetails = " has been updated. \n\n Now the Reminder emails will be stopped.";

        public static readonly string ReminderIntent_Assurance = "Sure, will help you with reminder email query\n\n";

        /// <summary>
        /// TranslationHandler wraps any unexpected exception in a BotException that carries this
        /// text.
        /// </summary>
        public static readonly string Exception = "Sorry, We are facing issues while processing your request/query.\n\n Please contact ePS support(eps.support@company.example) for further queries.";

        /// <summary>
        /// Translator.Translate fills the three slots in the order text, source locale, target
        /// locale. For example, ("hola", "es", "en") yields "Error while translating message hola
        /// from locale es to user locale en...".
        /// </summary>
        public static readonly string TranslateException = "Error while translating message {0} from locale {1} to user locale {2}.\n\n. Please contact ePS support(eps.support@company.example) for further queries.\n\n";

        /// <summary>
        /// Translator.Detect fills the single slot with the text whose language could not be
        /// detected.
        /// </summary>
        public static readonly string DetectException = "Error while detecting user locale for the message {0}\n\n.Please contact ePS support(eps.support@company.example) for further queries.\n\n";

        public static readonly string SpeakException = "Sorry, We are facing issues while processing your speech request/query";

        public static readonly string LuisException = "Sorry, we could not understand your request/query";

        public static readonly string OrderNoError = "Please provide the Order No. with Amendment in correct format [M101010/001]";

        public static readonly string ReminderError = "Reminder email has not been updated.\n Either you are not the Buyer for the order or you do not belong to the same section as the buyer of the order";

        /// <summary>
        /// Holds a {0} slot, so it must go through a formatting call such as the BotException
        /// format overloads, or the braces show up literally.
        /// </summary>
        public static readonly string ServiceException = "Error in finding the order with the message {0}\n\n.Please contact ePS support(eps.support@company.example) for further queries.\n\n";

        public static readonly string UnknownError = "Unknown error occured. Please contact ePS support(eps.support@company.example).\n\n";
    }
}
