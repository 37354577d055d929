namespace Zennetia.Tdc
{
    /// <summary>
    /// The kind of account data is downloaded from. Gmail and GmailImap are one kind.
    /// </summary>
    public enum EmailType
    {
        GmailImap,
        Gmail = GmailImap,
        CustomImap,
        CustomPop,
        JouBehLiNC,
        ZennetiaWeb
    }
}
