namespace ZenleNo.Dialogs
{
    /// <summary>
    /// ServiceNow's impact codes; 0 is left for "no value".
    /// </summary>
    public enum ImpactOptions
    {
        High = 1,
        Medium = 2,
        Low = 3
    }
}
