namespace IPCInterface
{
    /// <summary>
    /// How Outlook appointments set the presence; the registry keeps the ids that OutlookPresenceSettings maps.
    /// </summary>
    public enum OutlookPresenceSetting
    {
        Default,
        Unmodified,
        ShowAsBased,
        InOffice,
        OnVacation,
        AtHome,
        OnBusinessTrip,
        AtAMeeting,
        Away,
        Busy
    }
}
