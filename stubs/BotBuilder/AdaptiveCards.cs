// Stand-in for AdaptiveCards: the card, element and action classes that LUISDialog builds, serialized
// into the reply as Adaptive Card JSON.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace AdaptiveCards
{
    /// <summary>
    /// Only Normal and Bolder here. The AdaptiveCards library also has Lighter, and the sizes
    /// Small, Medium and ExtraLarge.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TextWeight
    {
        Normal,
        Bolder
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TextSize
    {
        Normal,
        Large
    }

    public class AdaptiveCard
    {
        public const string ContentType = "application/vnd.microsoft.card.adaptive";

        public string Type => "AdaptiveCard";
        public List<CardElement> Body { get; set; }
        public List<ActionBase> Actions { get; set; }
    }

    public abstract class CardElement
    {
        public string Type => GetType().Name;
    }

    public class TextBlock : CardElement
    {
        public string Text { get; set; }
        public string Speak { get; set; }
        public TextWeight Weight { get; set; }
        public TextSize Size { get; set; }
        public bool IsSubtle { get; set; }
        public bool Wrap { get; set; }
    }

    public class Container : CardElement
    {
        public List<CardElement> Items { get; set; }
    }

    public class ColumnSet : CardElement
    {
        public List<Column> Columns { get; set; }
    }

    public class Column : Container
    {
        public string Size { get; set; }
    }

    /// <summary>
    /// SubmitAction is typed "Action.Submit", ShowCardAction "Action.ShowCard".
    /// </summary>
    public abstract class ActionBase
    {
        public string Type => "Action." + GetType().Name.Replace("Action", "");
        public string Title { get; set; }
        public string Speak { get; set; }
    }

    public class SubmitAction : ActionBase
    {
        [JsonIgnore]
        public string DataJson { get; set; }

        public JToken Data => DataJson == null ? null : JToken.Parse(DataJson);
    }

    public class ShowCardAction : ActionBase
    {
        public AdaptiveCard Card { get; set; }
    }
}
