namespace ZenleNo.Dialogs
{
    /// <summary>
    /// ServiceNow's urgency codes; 0 is left for "no value".
    /// </summary>
    public enum UrgencyOptions
    {
        High = 1,
        Medium = 2,
        Low = 3
    }
}
